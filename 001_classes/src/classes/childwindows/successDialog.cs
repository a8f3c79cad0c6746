using System.Windows;

namespace DorveDor
{
    /// <summary>
    /// A notice with a title, a heading and a message, closed with OK.
    /// </summary>
    public partial class successDialog : Window
    {
        public successDialog(string title, string heading, string message)
        {
            InitializeComponent();

            this.Title = title;
            this.txbl_heading.Text = heading;
            this.txbl_message.Text = message;
            if (string.IsNullOrWhiteSpace(message))
            {
                this.txbl_message.Visibility = Visibility.Collapsed;
            }
        }


        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}

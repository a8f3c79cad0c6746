using System.Windows;

namespace DorveDor
{
    /// <summary>
    /// Asks whether to create a new RecordSet or open one: DialogResult is true for New.
    /// </summary>
    public partial class newOrOpenDialog : Window
    {
        public newOrOpenDialog()
        {
            InitializeComponent();
        }


        private void btn_openNewRecordSetDialog_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }


        private void btn_openOpenRecordSetDialog_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}

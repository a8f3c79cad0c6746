/*
 * Asks the user to confirm opening the new record set dialog: the open button closes it with true
 * and cancel closes it with false.
 */
using System.Windows;

namespace DorveDor
{
    public partial class newOnlyDialog : Window
    {
        public newOnlyDialog()
        {
            InitializeComponent();
        }


        private void btn_openNewRecordSetDialog_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }


        private void btn_newOnlyCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}

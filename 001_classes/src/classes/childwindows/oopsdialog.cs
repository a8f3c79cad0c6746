/*
 * Error dialog that shows a message and, when detail text is given, a button that copies that
 * detail to the clipboard. Every button closes it with a false result.
 */
using System.Windows;
using System.Windows.Controls;

namespace DorveDor
{
    public partial class oopsDialog : Window
    {
        string errorNotificationText = null;
        string errorDetailText = null;

        public oopsDialog()
        {
            this.InitializeComponent();
        }


        /// <summary>
        /// Empty or whitespace text gives the full default message. Otherwise the standard advice
        /// sentence is appended unless prependMessageToDefault is false, so "Save failed." becomes
        /// "Save failed. Please check your data, and try again. ...".
        /// </summary>
        public oopsDialog(string notificationText, bool prependMessageToDefault = true, string detailText = "")
        {
            this.InitializeComponent();

            if (string.IsNullOrWhiteSpace(notificationText))
            {
                errorNotificationText = "An error has occured. Please check your data, and try again. If this error persists, please contact a support representative.";
            }
            else
            {
                if (prependMessageToDefault == true)
                {
                    errorNotificationText = notificationText + " Please check your data, and try again. If this error persists, please contact a support representative.";
                }
                else
                {
                    errorNotificationText = notificationText;
                }
            }

            this.txbl_errorText.Text = errorNotificationText;

            if (!string.IsNullOrWhiteSpace(detailText))
            {
                errorDetailText = detailText;
                this.btn_copyDetails.Visibility = Visibility.Visible;
            }
            else
            {
                errorDetailText = string.Empty;
                // Hidden keeps the button's space in the layout, unlike Collapsed.
                this.btn_copyDetails.Visibility = Visibility.Hidden;
            }
        }


        private void btn_copyDetails_Click(object sender, RoutedEventArgs e)
        {
            // The button is visible only when detail text was supplied, so a non-empty string is
            // copied here.
            Clipboard.SetText(errorDetailText);
            this.DialogResult = false;
        }


        private void btn_ohWell_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}

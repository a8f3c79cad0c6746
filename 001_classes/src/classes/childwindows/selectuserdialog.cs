/*
 * Lets the user pick another application user from a combo box bound to a view model, then
 * switches the session to that user and stores the session.
 */
using System.Windows;
using System.Windows.Controls;

namespace DorveDor
{
    using models;

    public partial class selectUserDialog : Window
    {
        public selectUserDialog()
        {
            this.InitializeComponent();

            userSelector_viewModel viewModel = new userSelector_viewModel("Please Select ...");
            this.DataContext = viewModel;

            this.combo_userSelector.Focus();
        }


        private void btn_selectUser_Click(object sender, RoutedEventArgs e)
        {
            bool? result = false;

            // Picking the current user, or an id not found in usersData, closes the dialog with
            // false; only a real change of user gives true.
            string combo_selectedValue = this.combo_userSelector.SelectedValue.ToString();
            if (combo_selectedValue != sessionInstance.sessionData.userId)
            {
                appUser selectedUser = sessionInstance.sessionData.usersData.appUsers.Find(x => x.id == combo_selectedValue);
                if (selectedUser != null)
                {
                    // The session is switched first and then stored, so what is stored reflects
                    // the new user.
                    sessionInstance.sessionData.setSessionUserData(selectedUser.id);
                    sessionInstance.sessionData.updateSessionStorageObject();

                    result = true;
                }
            }
            this.DialogResult = result;
        }


        private void btn_selectUserCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void combo_userSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first added item is checked, and an entry with a blank id disables the
            // select button.
            if (string.IsNullOrWhiteSpace((e.AddedItems[0] as namedUser).id))
            {
                this.btn_selectUser.IsEnabled = false;
            }
            else
            {
                this.btn_selectUser.IsEnabled = true;
            }
        }
    }
}

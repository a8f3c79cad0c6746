/*
 * Lets the user pick a record set file from a list and preview its header before opening it. The
 * list comes either from the session's available files or from a list the caller passes in, and
 * the first entry is selected on load. Selecting a file clears the preview and enables the details
 * and open buttons. The details button reads the file header and turns the creator and modifier
 * ids into display names. After open, newRecordSetFileName holds the chosen file for the caller.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DorveDor
{
    /// <summary>
    /// Interaction logic for openDialog.xaml
    /// </summary>
    public partial class openDialog : Window
    {
        appInstance app = appInstance.appData;
        sessionInstance session = sessionInstance.sessionData;

        public string newRecordSetFileName = string.Empty;

        public openDialog()
        {
            InitializeComponent();

            List<string> filesList = session.getAvailableRecordSetFiles(false);
            lstbx_fileList.ItemsSource = filesList;
            // Setting SelectedIndex on a non-empty list raises SelectionChanged, which fills
            // newRecordSetFileName and sets the buttons' state before the user acts.
            lstbx_fileList.SelectedIndex = 0;
            lstbx_fileList.Focus();
        }

        public openDialog(List<string> filesList)
        {
            InitializeComponent();

            lstbx_fileList.ItemsSource = filesList;
            lstbx_fileList.SelectedIndex = 0;
            lstbx_fileList.Focus();
        }


        private void lstbx_fileList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both buttons are disabled first and re-enabled only for a non-blank selection, so a
            // cleared selection leaves nothing to fetch or open.
            btn_fetchRecordSetDetails.IsEnabled = false;
            btn_openRecordSet.IsEnabled = false;

            // The ?. operator yields null when nothing is selected, and IsNullOrWhiteSpace treats
            // that null as blank.
            newRecordSetFileName = lstbx_fileList.SelectedValue?.ToString();
            if (!string.IsNullOrWhiteSpace(newRecordSetFileName))
            {
                // Earlier preview fields are cleared so details from a previous file never appear
                // beside a new selection.
                txbl_fileName.Text = string.Empty;
                txbl_friendlyName.Text = string.Empty;
                txbl_description.Text = string.Empty;
                txbl_created.Text = string.Empty;
                txbl_createdBy.Text = string.Empty;
                txbl_modified.Text = string.Empty;
                txbl_modifiedBy.Text = string.Empty;

                btn_openRecordSet.IsEnabled = true;
                btn_fetchRecordSetDetails.IsEnabled = true;
                return;
            }
        }

        private void btn_fetchRecordSetDetails_Click(object sender, RoutedEventArgs e)
        {
            models.recordSet rs = null;

            if (!string.IsNullOrWhiteSpace(newRecordSetFileName))
            {
                rs = fileIO.readRecordSetHeader_fromFile(newRecordSetFileName, false);

                txbl_fileName.Text = newRecordSetFileName;
                txbl_friendlyName.Text = rs.friendlyName;
                txbl_description.Text = rs.friendlyDescription;
                txbl_created.Text = rs.created.ToShortDateString();

                string userId = rs.createdBy;
                string dispName = string.Empty;
                // An id missing from the session users shows as "Unknown". For a user who is
                // found, the parsed full name is preferred, and the name built from its parts is
                // the fallback when that is empty.
                models.appUser createdByUser = session.usersData.appUsers.Find(x => x.id == userId);
                if (createdByUser != null)
                {
                    dispName = createdByUser.person.name.fullName.ParseToString(true);
                    if (string.IsNullOrEmpty(dispName))
                    {
                        dispName = createdByUser.person.name.getFullNameFromParts();
                    }
                }
                else
                {
                    dispName = "Unknown";
                }
                txbl_createdBy.Text = dispName;

                txbl_modified.Text = rs.modified.ToShortDateString();

                // The same lookup and fallback are repeated for the last modifier.
                userId = rs.modifiedBy;
                dispName = string.Empty;
                models.appUser modifiedByUser = session.usersData.appUsers.Find(x => x.id == userId);
                if (modifiedByUser != null)
                {
                    dispName = modifiedByUser.person.name.fullName.ParseToString(true);
                    if (string.IsNullOrEmpty(dispName))
                    {
                        dispName = modifiedByUser.person.name.getFullNameFromParts();
                    }
                }
                else
                {
                    dispName = "Unknown";
                }
                txbl_modifiedBy.Text = dispName;

                return;
            }
        }

        private void btn_openRecordSet_Click(object sender, RoutedEventArgs e)
        {
            // This reads the list's current selection again instead of relying on the value stored
            // during selection changes.
            newRecordSetFileName = lstbx_fileList.SelectedValue.ToString();
            if (!string.IsNullOrWhiteSpace(newRecordSetFileName))
            {
                DialogResult = true;
                return;
            }
        }

        private void btn_openRecordSetCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            return;
        }
    }
}

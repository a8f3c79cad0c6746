/*
 * Collects the name and description for a new record set, plus the user's choice about incomplete
 * records in the active set. The constructor creates the record set for the session user and asks
 * dataBinding for the active set's complete and incomplete counts. It hides the incomplete-record
 * options when there are none. After the dialog closes with true, the caller reads newRecordSet
 * and the public flags, which only the create button writes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DorveDor
{
    /// <summary>
    /// Interaction logic for newDialog.xaml
    /// </summary>
    public partial class newDialog : Window
    {
        sessionInstance session = sessionInstance.sessionData;

        /// <summary>
        /// The record set is created in the constructor. Its fileName is shown at once, but
        /// friendlyName and friendlyDescription are filled only when the user clicks create.
        /// </summary>
        public models.recordSet newRecordSet;
        int activeRecordSet_completeRecordsCount;
        int activeRecordSet_incompleteRecordsCount;
        List<models.labRecord> activeRecordSet_incompleteLabRecords;

        public bool copyIncompleteRecords = false;
        public bool moveIncompleteRecords = false;
        public bool ignoreIncompleteRecords = false;
        public bool openNow = false;

        public newDialog()
        {
            InitializeComponent();
            newRecordSet = new models.recordSet(session.userId);

            // The counts and the incomplete-record list are passed by ref and filled in by this
            // call.
            dataBinding.labRecords_getRecordsCounts_withIncompleteRecords(
                ref activeRecordSet_completeRecordsCount, ref activeRecordSet_incompleteRecordsCount, ref activeRecordSet_incompleteLabRecords);

            txbl_fileNameText.Text = newRecordSet.fileName;

            if (activeRecordSet_incompleteRecordsCount > 0)
            {
                // Report the incomplete records and provide a few options for action...
                string text = "The current (active) RecordSet contains " + activeRecordSet_incompleteRecordsCount.ToString() + " incomplete record";
                // The message is pluralized: a count of 1 gives "1 incomplete record.", and a
                // count of 3 gives "3 incomplete records."
                if (activeRecordSet_incompleteRecordsCount > 1)
                {
                    text += "s";
                }
                text += ".";
                txbl_incompleteRecords.Text = text;
            }
            else
            {
                grid_incompleteRecordActions.Visibility = System.Windows.Visibility.Collapsed;
            }

            tb_name.Focus();
        }

        private void btn_newRecordSet_Click(object sender, RoutedEventArgs e)
        {
            newRecordSet.friendlyName = tb_name.Text.Trim();
            newRecordSet.friendlyDescription = tb_description.Text.Trim();

            // Each flag is true only when its radio button is checked, so all three can be false.
            copyIncompleteRecords = (rb_copyIncompleteRecords.IsChecked == true) ? true : false;
            moveIncompleteRecords = (rb_moveIncompleteRecords.IsChecked == true) ? true : false;
            ignoreIncompleteRecords = (rb_ignoreIncompleteRecords.IsChecked == true) ? true : false;

            openNow = (chkb_openNewRecordSet.IsChecked == true) ? true : false;

            DialogResult = true;
        }

        private void btn_newRecordSetCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void tb_name_TextChanged(object sender, TextChangedEventArgs e)
        {
            string inString = tb_name.Text;
            int caretIndex = tb_name.CaretIndex;
            // This strips characters that would break serialization. If anything was removed, the
            // caret moves back one place, matching one dropped typed character. Assigning Text
            // raises TextChanged again, but that second pass finds nothing to strip and stops.
            string outString = inString.StripUnwantedSerializationChars();

            tb_name.Text = outString;
            if (outString != inString)
            {
                tb_name.CaretIndex = caretIndex - 1;
            }

            // Create is enabled only once the cleaned name has at least 10 characters; for
            // example, a 9-character name keeps the button disabled.
            if (outString.Length < 10)
            {
                btn_newRecordSet.IsEnabled = false;
                return;
            }
            else
            {
                btn_newRecordSet.IsEnabled = true;
                return;
            }
        }

        private void tb_description_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Sanitize the input, cannot use chars that break serialization and in the case
            // of this text, could cause and XML parser to fail.
            string inString = tb_description.Text;
            // The caret is captured before Text is reassigned, because the reassignment moves it.
            int caretIndex = tb_description.CaretIndex;
            string outString = inString.StripUnwantedSerializationChars();

            tb_description.Text = outString;
            if (outString != inString)
            {
                tb_description.CaretIndex = caretIndex - 1;
            }
        }
    }
}

/*
 * Shows a confirmation window whose title names the kind of item to be deleted, and reports the
 * choice through DialogResult. When the window was opened with ShowDialog, setting DialogResult
 * closes it and becomes that call's return value.
 */
using System.Windows;
using static DorveDor.modelBinding;

namespace DorveDor
{
    /// <summary>
    /// Asks to confirm deleting a lab record, physician/facility or user: DialogResult is true on Delete.
    /// </summary>
    public partial class deleteConfirmDialog : Window
    {
        public deleteConfirmDialog(ModelType modelType)
        {
            InitializeComponent();

            string kind;
            switch (modelType)
            {
                case ModelType.labRecord: kind = "Lab Record"; break;
                case ModelType.carePhysician: kind = "Care Physician"; break;
                case ModelType.otherPhysician: kind = "Other Physician"; break;
                case ModelType.collectionFacility: kind = "Collection Facility"; break;
                case ModelType.analysisFacility: kind = "Analysis Facility"; break;
                case ModelType.reportingFacility: kind = "Reporting Facility"; break;
                case ModelType.otherFacility: kind = "Other Facility"; break;
                // Any ModelType not listed above falls through to "User", so ModelType.labRecord
                // gives "Delete this Lab Record?" while any unlisted value gives "Delete this
                // User?".
                default: kind = "User"; break;
            }
            this.txbl_title_deleteConfirm.Text = "Delete this " + kind + "?";
        }


        private void btn_delete_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }


        private void btn_deleteCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}

/*
 * Reads the active record set and record schema from the shared session, suggests an export file
 * name whose extension follows the output format, and shows how many complete and incomplete
 * records there are. On export, it asks the main window to save the lab record being edited. It
 * then builds a new record set with the active set's metadata and records, removes the incomplete
 * ones if the user asked for that, and passes the set to the exporter for the output format. A
 * failed export opens the error dialog, and either way the dialog then closes. The file-name box
 * is cleaned on every edit, and that check also decides whether the export button is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DorveDor
{
    using models;

    public partial class exportDialog : Window
    {
        /// <summary>
        /// Built fresh on each export click from the session's active record set.
        /// </summary>
        private recordSet _exportRecordSet = null;

        /// <summary>
        /// The constructor fills these three through ref parameters, and the export handler reads
        /// the incomplete list again to know which record ids to drop.
        /// </summary>
        private int activeRecordSet_completeRecordsCount = 0;
        private int activeRecordSet_incompleteRecordsCount = 0;
        private List<labRecord> activeRecordSet_incompleteLabRecords = null;

        sessionInstance session;
        public exportDialog()
        {
            this.InitializeComponent();

            session = sessionInstance.sessionData;

            string suggestedFileName = string.Empty;

            // Extension choice: Delimited gives "csv" for comma, "tab" for tab and "txt" for any
            // other delimiter, and FixedWidth also gives "txt". A format not listed here leaves
            // the suggested name empty.
            switch (session.recordSchema.outputFormat)
            {
                case outputFormat.JSON:
                    suggestedFileName = session.activeRecordSet.generateExportFileName("json");
                    break;
                case outputFormat.XML:
                    suggestedFileName = session.activeRecordSet.generateExportFileName("xml");
                    break;
                case outputFormat.OldExcel:
                    suggestedFileName = session.activeRecordSet.generateExportFileName("xls");
                    break;
                case outputFormat.Excel:
                    suggestedFileName = session.activeRecordSet.generateExportFileName("xlsx");
                    break;
                case outputFormat.Delimited:
                    {
                        switch (session.recordSchema.outputTextSettings.fieldDelimiter)
                        {
                            case fieldDelimiter.comma:
                                suggestedFileName = session.activeRecordSet.generateExportFileName("csv");
                                break;
                            case fieldDelimiter.tab:
                                suggestedFileName = session.activeRecordSet.generateExportFileName("tab");
                                break;
                            default:
                                suggestedFileName = session.activeRecordSet.generateExportFileName("txt");
                                break;
                        }
                    }
                    break;
                case outputFormat.FixedWidth:
                    {
                        suggestedFileName = session.activeRecordSet.generateExportFileName("txt");
                    }
                    break;
            }

            this.txbl_recordSetName.Text = session.activeRecordSet.friendlyName;
            this.tb_fileName.Text = suggestedFileName;

            // All three values come back by ref, and the incomplete list is kept for the export
            // click.
            dataBinding.labRecords_getRecordsCounts_withIncompleteRecords(ref activeRecordSet_completeRecordsCount, ref activeRecordSet_incompleteRecordsCount,ref activeRecordSet_incompleteLabRecords);

            // The plural suffix is added for any count other than one, so 0 reads "0 incomplete
            // records." and 1 reads "1 incomplete record.".
            string countString = activeRecordSet_incompleteRecordsCount.ToString() + " incomplete record";
            if (activeRecordSet_incompleteRecordsCount != 1)
            {
                countString += "s";
            }
            countString += ".";
            this.txbl_incompleteRecords.Text = countString;

            countString = activeRecordSet_completeRecordsCount.ToString() + " complete record";
            if (activeRecordSet_completeRecordsCount != 1)
            {
                countString += "s";
            }
            countString += ".";
            this.txbl_completeRecords.Text = countString;

            // With nothing incomplete, the choice between exporting all records and only complete
            // ones is hidden.
            if (activeRecordSet_incompleteRecordsCount == 0)
            {
                this.grid_incompleteRecordActions.Visibility = Visibility.Collapsed;
            }

            this.tb_fileName.Focus();
        }


        private void btn_exportRecordSet_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable, hence the later comparison with true; only this option
            // changes which records are exported.
            bool? exportOnlyComplete = this.rb_exportOnlyCompleteRecords.IsChecked;
            bool? exportAnyAndAll = this.rb_exportAllRecords.IsChecked;
            string exportFileName = this.tb_fileName.Text.Trim();
            bool onExportRecordSet_resultedInSuccess = false;

            MainWindow _mainWindow = (MainWindow) System.Windows.Application.Current.MainWindow;
            // Asks the main window to save the lab record being edited before the records are
            // gathered below.
            _mainWindow.TrySaveLabRecord(false);

            // The metadata is copied field by field, and the records are added separately in the
            // loop that follows.
            this._exportRecordSet = new recordSet(session.activeRecordSet.createdBy)

            {
                id = session.activeRecordSet.id,
                created = session.activeRecordSet.created,
                modified = session.activeRecordSet.modified,
                modifiedBy = session.activeRecordSet.modifiedBy,

                countryISO2 = session.activeRecordSet.countryISO2,
                regionAbbrev = session.activeRecordSet.regionAbbrev,

                friendlyName = session.activeRecordSet.friendlyName,
                friendlyDescription = session.activeRecordSet.friendlyDescription,
                fileName = session.activeRecordSet.fileName,
                lastBackup = session.activeRecordSet.lastBackup,
            };

            foreach (labRecord _labRec in session.activeRecordSet.records)
                { this._exportRecordSet.records.Add(_labRec); }

            // Each incomplete record is located by id, and SingleOrDefault throws if two records
            // in the copy share that id.
            if (exportOnlyComplete == true)
            {
                foreach (labRecord _labRec in this.activeRecordSet_incompleteLabRecords)
                    { this._exportRecordSet.records.Remove(this._exportRecordSet.records.SingleOrDefault(x => x.id == _labRec.id)); }
            }

            // Each exporter reports success as a bool, and a format not listed here leaves the
            // flag false, which brings up the error dialog.
            switch (session.recordSchema.outputFormat)
            {
                case outputFormat.JSON:
                    onExportRecordSet_resultedInSuccess = exporters.export_toJSON(this._exportRecordSet, exportFileName, true);
                    break;
                case outputFormat.XML:
                    onExportRecordSet_resultedInSuccess = exporters.export_toXML(this._exportRecordSet, exportFileName, true);
                    break;
                case outputFormat.OldExcel:
                    onExportRecordSet_resultedInSuccess = exporters.export_toExcel_xls(this._exportRecordSet, exportFileName);
                    break;
                case outputFormat.Excel:
                    onExportRecordSet_resultedInSuccess = exporters.export_toExcel_xlsx(this._exportRecordSet, exportFileName);
                    break;
                case outputFormat.Delimited:
                    onExportRecordSet_resultedInSuccess = exporters.export_toDelimited(
                        exportRecordSet: this._exportRecordSet, 
                        exportFieldsSettings: session.recordSchema.outputTextSettings, 
                        tryFileName: exportFileName, 
                        useReturnCount: 50);
                    break;
                case outputFormat.FixedWidth:
                    onExportRecordSet_resultedInSuccess = exporters.export_toFixedWidth(this._exportRecordSet, session.recordSchema.outputTextSettings, exportFileName, 50);
                    break;
            }

            if (onExportRecordSet_resultedInSuccess == false)
            {
                oopsDialog _oopsDialog = new oopsDialog("An error was encountered exporting the active RecordSet.")
                {
                    Owner = this
                };
                _oopsDialog.ShowDialog();
            }

            // The dialog closes with false after a successful export and after a failed one alike.
            this.DialogResult = false;
        }


        private void btn_exportRecordSetCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }


        /// <summary>
        /// Runs on every edit: the text is passed through ToValidFileSystemName with 60 and written
        /// back, then the export button is enabled or disabled from the result.
        /// </summary>
        private void tb_fileName_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool nameIsValid = false;

            string enteredString = tb_fileName.Text;
            int currentCaretPosition = tb_fileName.CaretIndex;

            string newName = enteredString.ToValidFileSystemName(60);
            // Assigning Text raises this handler again whenever the new value differs from the
            // current one.
            tb_fileName.Text = newName;
            if (newName != enteredString)
            {
                // When cleaning changed the text, the caret steps back one place, which matches a
                // single typed character being removed.
                tb_fileName.CaretIndex = currentCaretPosition - 1;
            }

            // Export is enabled only for names longer than 10 characters that contain a dot, so
            // "a.csv" (5 characters) keeps the button disabled and "records_01.csv" enables it.
            if (newName.Length > 10)
            {
                if (newName.Contains("."))
                {
                    nameIsValid = true;
                }
            }

            btn_exportRecordSet.IsEnabled = nameIsValid;
        }
    }
}

/*
 * Runs one piece of work behind a small window. Each constructor stores an error text and a
 * closure, and waitDialog_Loaded queues that closure on the dispatcher at ContextIdle, so the
 * window draws first and the work then runs on the UI thread. Any exception is logged and shown in
 * an oopsDialog owned by the main window, and the window closes either way. The work changes
 * shared state in sessionInstance.sessionData and in the main window's grids and forms. It sets
 * appInstance.appData.statusMessage before each stage.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace DorveDor
{
    using models;

    /// <summary>
    /// A small wait window that carries out one instruction once it has loaded, then closes:
    /// create a RecordSet, open a RecordSet, or apply a change of state (region) or below-detection default.
    /// Its text shows appInstance.statusMessage.
    /// </summary>
    public partial class waitDialog : Window
    {
        /// <summary>
        /// Set once by the chosen constructor; the work it wraps runs only from waitDialog_Loaded.
        /// </summary>
        private readonly Action instruction;
        private readonly string errorText;

        /// <summary>
        /// Both are read when the dialog is constructed; the cast throws InvalidCastException if
        /// the application's main window is not a MainWindow.
        /// </summary>
        sessionInstance session = sessionInstance.sessionData;
        MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;

        /// <summary>
        /// Save a new RecordSet, with the active RecordSet's incomplete lab records copied or moved into it, and open it if asked.
        /// </summary>
        public waitDialog(recordSet newRecordSet, bool copyIncompleteRecords, bool moveIncompleteRecords, bool ignoreIncompleteRecords, bool openNow)
        {
            InitializeComponent();
            this.DataContext = appInstance.appData;
            this.errorText = "An error was encountered creating the new RecordSet.";
            this.instruction = () => createRecordSet(newRecordSet, copyIncompleteRecords, moveIncompleteRecords, openNow);
        }

        /// <summary>
        /// Make a RecordSet file the session's active RecordSet and show it.
        /// </summary>
        public waitDialog(string recordSetFileName)
        {
            InitializeComponent();
            this.DataContext = appInstance.appData;
            this.errorText = "An error was encountered opening the RecordSet.";
            this.instruction = () => openRecordSet(recordSetFileName);
        }

        /// <summary>
        /// Apply the Settings dialog's choices: a new state (region), a new below-detection default, or both.
        /// </summary>
        public waitDialog(bool regionChanged, bool belowDetectionValueChanged, string newRegionAbbrev, string newBelowDetectionValue)
        {
            InitializeComponent();
            this.DataContext = appInstance.appData;
            this.errorText = "An error was encountered applying the new settings.";
            this.instruction = () => applySettings(regionChanged, belowDetectionValueChanged, newRegionAbbrev, newBelowDetectionValue);
        }

        private void waitDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // let the window draw before the work starts
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    instruction();
                }
                catch (Exception ex)
                {
                    // Errors from any instruction end here: the error text chosen by the
                    // constructor is logged and shown before the window closes.
                    logging.log_exception("waitDialog : " + errorText, ex);
                    new oopsDialog(errorText) { Owner = mainWindow }.ShowDialog();
                }
                // Reached whether or not the instruction threw, so the dialog never stays open.
                this.Close();
            }), DispatcherPriority.ContextIdle);
        }

        #region instructions

        private void createRecordSet(recordSet newRecordSet, bool copyIncompleteRecords, bool moveIncompleteRecords, bool openNow)
        {
            appInstance.appData.statusMessage = "Creating the new RecordSet";

            // Stays null unless records are copied or moved; move also enters the branch below, so
            // the move step further down always has a filled list.
            List<labRecord> incompleteRecords = null;
            if (copyIncompleteRecords || moveIncompleteRecords)
            {
                int completeCount = 0, incompleteCount = 0;
                // Fills incompleteRecords by reference with the active set's incomplete records,
                // which are then appended to the new set.
                dataBinding.labRecords_getRecordsCounts_withIncompleteRecords(ref completeCount, ref incompleteCount, ref incompleteRecords);

                newRecordSet.records.AddRange(incompleteRecords);
            }

            // Saving the new set first means a failed save throws before the active set loses any
            // record.
            if (!newRecordSet.save())
                throw new InvalidOperationException("The new RecordSet could not be saved.");

            // moved records leave the active RecordSet only once the new RecordSet holds them on file
            if (moveIncompleteRecords)
            {
                // Each moved record is taken out of the active set, which is saved again so its
                // file no longer holds them.
                incompleteRecords.ForEach(x => session.activeRecordSet.records.Remove(x));
                if (!session.activeRecordSet.save())
                    throw new InvalidOperationException("The active RecordSet could not be saved.");
                // Rebinding makes the grid drop the moved records.
                dataBinding.BindLabRecords(mainWindow.dg_labRecords);
            }

            // Opening runs inside the same dialog, and its status text replaces the creating one.
            if (openNow)
                openRecordSet(newRecordSet.fileName);
        }

        private void openRecordSet(string recordSetFileName)
        {
            appInstance.appData.statusMessage = "Opening the RecordSet";

            // Loads the chosen file as the session's active set, then stores that choice in
            // session storage.
            session.setSessionRecordSetData(recordSetFileName);
            session.updateSessionStorageObject();

            // The table is rebuilt before binding so the grid shows the new set's records, not the
            // old one's.
            dataBinding.reinitializeLabRecordsTable();
            dataBinding.BindLabRecords(mainWindow.dg_labRecords);

            // Used when the session has no active set after the load.
            string recordSetName = "No RecordSet Loaded";
            if (session.activeRecordSet != null)
                recordSetName = session.activeRecordSet.friendlyName.ParseToString(true);
            mainWindow.txbl_recordSetName.Text = recordSetName;
            mainWindow.txbl_allRecords_title.Text = recordSetName;

            mainWindow.loadLabRecordForm();
            // Saving a lab record stays disabled while no set is loaded.
            mainWindow.btn_labRec_save.IsEnabled = session.activeRecordSet != null;
        }

        private void applySettings(bool regionChanged, bool belowDetectionValueChanged, string newRegionAbbrev, string newBelowDetectionValue)
        {
            // A blank abbreviation skips the region change even when regionChanged is true.
            if (regionChanged && !string.IsNullOrWhiteSpace(newRegionAbbrev))
            {
                appInstance.appData.statusMessage = "Loading the state's data";
                // The country is kept; only the region changes before its data is loaded.
                session.setSessionGeoData(session.countryISO2, newRegionAbbrev);
                session.loadRegionalData();
                session.updateSessionStorageObject();

                appInstance.appData.statusMessage = "Rebuilding forms and tables";
                // Each form and grid built from the session's data is rebuilt and rebound, ending
                // with the state label.
                mainWindow.loadPhysicianFacilityForms();
                dataBinding.BindPhysiciansFacilities(mainWindow.dg_physFac);
                dataBinding.reinitializeLabRecordsTable();
                mainWindow.loadLabRecordForm();
                dataBinding.BindLabRecords(mainWindow.dg_labRecords);
                mainWindow.loadAppUserForm();
                dataBinding.BindAppUsers(mainWindow.dg_appUsers);
                mainWindow.txbl_stateAbbrev.Text = session.regionAbbrev;
            }

            // Independent of the region branch: when both changed, the region is applied first.
            if (belowDetectionValueChanged)
            {
                appInstance.appData.statusMessage = "Saving the below-detection default";
                // The same value is written under the name BelowDetectionValue to both session
                // storage and the settings data.
                session.sessionStorageData.addOrUpdateSetting("BelowDetectionValue", newBelowDetectionValue);
                session.settingsData.addOrUpdateSetting("BelowDetectionValue", newBelowDetectionValue, false);
                // The lab record form's below-detection field is reset to the new default.
                mainWindow.resetLabRecordForm_belowDetectionValue();
            }
        }

        #endregion instructions
    }
}

/*
 * Handles the main window's routed commands, control events and closing. Each path that replaces
 * the working data (New, Open, Settings) runs TrySaveLabRecord first, and starts waitDialog only
 * when that returns true. TrySaveAll and Application_Closing walk the same fixed chain of forms:
 * lab record, the five physician/facility forms, reporting facility, then app user. A save prompt
 * that sets cancelOperation stops every form after it in that chain. The physician/facility combo
 * boxes share per-list lastSelectedId state, which keeps a real selection in place and turns the
 * "edit" entry into navigation. Double-clicks and Enter presses in the grids load the selected
 * row's Id into the matching form.
 */
using System;
using System.Linq;
using System.IO;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static DorveDor.modelBinding;

namespace DorveDor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region event handlers
        /// <summary>
        /// Shared SelectionChanged handler for the five physician/facility combo boxes. Each case
        /// keeps its list's lastSelectedId as the last real choice. A real value is recorded there,
        /// while the "edit" entry or a cleared selection is rolled back to that stored id.
        /// </summary>
        private void physicianFacility_ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;

            // The control's Name is lowered before matching, so any casing of these names works. A
            // combo box whose name matches no case falls through the switch and nothing happens.
            switch (comboBox.Name.ToLower())
            {
                case "carephysician_id":
                    if (comboBox.SelectedValue != null)
                    {
                        // "edit" is a pseudo-entry in the list, not a physician id. The previous
                        // selection is put back before navigating to tab index 2 and the
                        // care-physician sub-tab, so the record being edited keeps its physician.
                        if (comboBox.SelectedValue.ToString() == "edit")
                        {
                            // Setting SelectedValue inside the handler raises SelectionChanged
                            // again. That nested call sees the restored id, takes the else branch
                            // and writes the same id back to lastSelectedId.
                            comboBox.SelectedValue = carePhysList.lastSelectedId;
                            // The navigation calls go through Application.Current.MainWindow cast
                            // to MainWindow rather than through this. The cast throws if the
                            // application's main window is of another type.
                            var mainWindow = (MainWindow)Application.Current.MainWindow;
                            mainWindow.navigateToTab(2);
                            mainWindow.navigateToPhysFacSubTab(ModelType.carePhysician);
                        }
                        else
                            carePhysList.lastSelectedId = comboBox.SelectedValue.ToString();
                    }
                    else
                    {
                        // A null selection is replaced by the stored id. The return ends the
                        // handler; it acts like break here because nothing follows the switch.
                        comboBox.SelectedValue = carePhysList.lastSelectedId;
                        return;
                    }
                    break;

                // Same pattern as the care-physician case, using otherPhysList and the
                // otherPhysician sub-tab.
                case "otherphysician_id":
                    if (comboBox.SelectedValue != null)
                    {
                        if (comboBox.SelectedValue.ToString() == "edit")
                        {
                            comboBox.SelectedValue = otherPhysList.lastSelectedId;
                            var mainWindow = (MainWindow)Application.Current.MainWindow;
                            mainWindow.navigateToTab(2);
                            mainWindow.navigateToPhysFacSubTab(ModelType.otherPhysician);
                        }
                        else
                            otherPhysList.lastSelectedId = comboBox.SelectedValue.ToString();
                    }
                    else
                    {
                        comboBox.SelectedValue = otherPhysList.lastSelectedId;
                        return;
                    }
                    break;

                // Same pattern, using collectionFacList and the collectionFacility sub-tab.
                case "collectionfacility_id":
                    if (comboBox.SelectedValue != null)
                    {
                        if (comboBox.SelectedValue.ToString() == "edit")
                        {
                            comboBox.SelectedValue = collectionFacList.lastSelectedId;
                            var mainWindow = (MainWindow)Application.Current.MainWindow;
                            mainWindow.navigateToTab(2);
                            mainWindow.navigateToPhysFacSubTab(ModelType.collectionFacility);
                        }
                        else
                            collectionFacList.lastSelectedId = comboBox.SelectedValue.ToString();
                    }
                    else
                    {
                        comboBox.SelectedValue = collectionFacList.lastSelectedId;
                        return;
                    }
                    break;

                // Same pattern, using analysisFacList and the analysisFacility sub-tab.
                case "analysisfacility_id":
                    if (comboBox.SelectedValue != null)
                    {
                        if (comboBox.SelectedValue.ToString() == "edit")
                        {
                            comboBox.SelectedValue = analysisFacList.lastSelectedId;
                            var mainWindow = (MainWindow)Application.Current.MainWindow;
                            mainWindow.navigateToTab(2);
                            mainWindow.navigateToPhysFacSubTab(ModelType.analysisFacility);
                        }
                        else
                            analysisFacList.lastSelectedId = comboBox.SelectedValue.ToString();
                    }
                    else
                    {
                        comboBox.SelectedValue = analysisFacList.lastSelectedId;
                        return;
                    }
                    break;

                // Same pattern, using otherFacList and the otherFacility sub-tab.
                case "otherfacility_id":
                    if (comboBox.SelectedValue != null)
                    {
                        if (comboBox.SelectedValue.ToString() == "edit")
                        {
                            comboBox.SelectedValue = otherFacList.lastSelectedId;
                            var mainWindow = (MainWindow)Application.Current.MainWindow;
                            mainWindow.navigateToTab(2);
                            mainWindow.navigateToPhysFacSubTab(ModelType.otherFacility);
                        }
                        else
                            otherFacList.lastSelectedId = comboBox.SelectedValue.ToString();
                    }
                    else
                    {
                        comboBox.SelectedValue = otherFacList.lastSelectedId;
                        return;
                    }
                    break;
            }
        }

        /// <summary>
        /// Creates a record set in two gated steps. newDialog must return true and the current lab
        /// record must save before waitDialog receives the new set name and the copy/move/ignore
        /// and openNow choices. Cancelling either step leaves the active record set as it was.
        /// </summary>
        private void NewRecordSet_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var dialog = new newDialog();
            dialog.Owner = this;

            // ShowDialog returns bool?, and comparing it to true treats both null and false as a
            // cancel.
            if (dialog.ShowDialog() == true)
            {
                var mainWindow = (MainWindow)Application.Current.MainWindow;
                if (mainWindow.TrySaveLabRecord())
                {
                    new waitDialog(dialog.newRecordSet,
                                   dialog.copyIncompleteRecords,
                                   dialog.moveIncompleteRecords,
                                   dialog.ignoreIncompleteRecords,
                                   dialog.openNow) { Owner = this }.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Enabled only when the region abbreviation, user id and facility id are all non-blank;
        /// whitespace-only values count as missing. The same three checks gate Open and Save All,
        /// and Export after its own record-set checks.
        /// </summary>
        private void NewRecordSet_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(session.regionAbbrev) &&
                !string.IsNullOrWhiteSpace(session.userId) &&
                !string.IsNullOrWhiteSpace(session.facilityId))
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// With at least one available record-set file, openDialog lets the user pick one. The
        /// chosen file name is handed to waitDialog only after the lab record saves.
        /// </summary>
        private void OpenRecordSet_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var fileList = session.getAvailableRecordSetFiles(false);

            if (fileList.Count > 0)
            {
                // The dialog receives the file list fetched above, so the list cannot change
                // between the count check and display.
                var dialog = new openDialog(fileList);
                dialog.Owner = this;
                bool? dialogResult = dialog.ShowDialog();

                if (dialogResult == true)
                {
                    var mainWindow = (MainWindow)Application.Current.MainWindow;
                    if (mainWindow.TrySaveLabRecord())
                    {
                        new waitDialog(dialog.newRecordSetFileName) { Owner = this }.ShowDialog();
                    }
                }
            }
            else
            {
                // With no files, newOnlyDialog offers creating a set instead. If the user accepts,
                // the flow repeats NewRecordSet_Executed: newDialog, the lab-record save gate,
                // then waitDialog.
                bool? dialogResult = new newOnlyDialog { Owner = this }.ShowDialog();

                if (dialogResult == true)
                {
                    var dialog = new newDialog();
                    dialog.Owner = this;

                    if (dialog.ShowDialog() == true)
                    {
                        var mainWindow = (MainWindow)Application.Current.MainWindow;
                        if (mainWindow.TrySaveLabRecord())
                        {
                            new waitDialog(dialog.newRecordSet,
                                           dialog.copyIncompleteRecords,
                                           dialog.moveIncompleteRecords,
                                           dialog.ignoreIncompleteRecords,
                                           dialog.openNow) { Owner = this }.ShowDialog();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same three-value session gate as NewRecordSet_CanExecute.
        /// </summary>
        private void OpenRecordSet_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(session.regionAbbrev) &&
                !string.IsNullOrWhiteSpace(session.userId) &&
                !string.IsNullOrWhiteSpace(session.facilityId))
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// All save logic lives in TrySaveAll; this handler only forwards the command.
        /// </summary>
        private void SaveAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            TrySaveAll();
        }

        /// <summary>
        /// Same session gate as the other record-set commands.
        /// </summary>
        private void SaveAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(session.regionAbbrev) &&
                !string.IsNullOrWhiteSpace(session.userId) &&
                !string.IsNullOrWhiteSpace(session.facilityId))
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// Attempts to save all active forms in MainWindow's various tabs. Triggers user prompts or other forms of user action when specific data prerequisites are not met. 
        /// </summary>
        internal void TrySaveAll()
        {
            // newFormWithNoChanges is recomputed at the top of every block, so its value never
            // carries from one form to the next. cancelOperation is set from save prompts; once
            // true, every later block is skipped by its !cancelOperation guard.
            bool newFormWithNoChanges = false;
            bool cancelOperation = false;

            //save lab records
            if (session.activeRecordSet != null)
            {
                // trySave_formState is called before any check in each block, so dataEntryMode,
                // isChanged and the name are read after that call.
                labRecordForm.trySave_formState();

                // A form in New mode with no edits is exempt from the "[No Name]" prompt. For
                // example, New with isChanged false gives true here, so no dialog is shown, and
                // because isChanged is false nothing is saved either.
                if (labRecordForm.dataEntryMode == FormEntryMode.New && !labRecordForm.isChanged)
                    newFormWithNoChanges = true;
                else
                    newFormWithNoChanges = false;

                // On any other form reporting "[No Name]", saveDialog opens with (true, false).
                // Its result, passed through Parse<bool> with false as the fallback, becomes
                // cancelOperation. A changed lab record is then saved directly; this method does
                // not consult hasIncompleteRequiredFields for it, unlike TrySaveLabRecord.
                if (labRecordForm.getCurrentModel_NameOrIdentifier() == "[No Name]" && !newFormWithNoChanges)
                {
                    cancelOperation = new saveDialog(ModelType.labRecord, true, false).ShowDialog().Parse<bool>(false);
                }
                else if (labRecordForm.isChanged)
                    if (!labRecordForm.trySave_model())
                        new oopsDialog("There was an error saving the current Lab Record.", true, "") { Owner = this }.ShowDialog();
            }

            //save care physician
            if (!cancelOperation && session.recordSchema.physicianFacilitySettings.carePhysician_data)
            {
                // Runs only when the record schema enables care-physician data and nothing earlier
                // cancelled. A changed form with missing required fields gets saveDialog with
                // (false, true) instead of a save. A failed trySave_model only shows oopsDialog
                // and does not set cancelOperation, so later forms still try to save.
                carePhysForm.trySave_formState();

                if (carePhysForm.dataEntryMode == FormEntryMode.New && !carePhysForm.isChanged)
                    newFormWithNoChanges = true;
                else
                    newFormWithNoChanges = false;

                if (carePhysForm.getCurrentModel_NameOrIdentifier() == "[No Name]" && !newFormWithNoChanges)
                {
                    cancelOperation = new saveDialog(ModelType.carePhysician, true, false).ShowDialog().Parse<bool>(false);
                }
                else if (carePhysForm.isChanged)
                {
                    if (carePhysForm.hasIncompleteRequiredFields)
                        cancelOperation = new saveDialog(ModelType.carePhysician, false, true).ShowDialog().Parse<bool>(false);
                    else
                    {
                        if (!carePhysForm.trySave_model())
                            new oopsDialog("There was an error saving the current physician/facility record.", true, "") { Owner = this }.ShowDialog();
                    }
                }
            }

            //save 'other' physician/facility & reporting facility
            if (!cancelOperation && session.recordSchema.physicianFacilitySettings.otherPhysician_data)
            {
                // Same three-way handling (unnamed prompt, required-field prompt, save), gated by
                // otherPhysician_data.
                otherPhysForm.trySave_formState();

                if (otherPhysForm.dataEntryMode == FormEntryMode.New && !otherPhysForm.isChanged)
                    newFormWithNoChanges = true;
                else
                    newFormWithNoChanges = false;

                if (otherPhysForm.getCurrentModel_NameOrIdentifier() == "[No Name]" && !newFormWithNoChanges)
                {
                    cancelOperation = new saveDialog(ModelType.otherPhysician, true, false).ShowDialog().Parse<bool>(false);
                }
                else if (otherPhysForm.isChanged)
                {
                    if (otherPhysForm.hasIncompleteRequiredFields)
                        cancelOperation = new saveDialog(ModelType.otherPhysician, false, true).ShowDialog().Parse<bool>(false);
                    else
                    {
                        if (!otherPhysForm.trySave_model())
                            new oopsDialog("There was an error saving the current physician/facility record.", true, "") { Owner = this }.ShowDialog();
                    }
                }
            }

            if (!cancelOperation && session.recordSchema.physicianFacilitySettings.collectionFacility_data)
            {
                // Same handling, gated by collectionFacility_data.
                collectionFacForm.trySave_formState();

                if (collectionFacForm.dataEntryMode == FormEntryMode.New && !collectionFacForm.isChanged)
                    newFormWithNoChanges = true;
                else
                    newFormWithNoChanges = false;

                if (collectionFacForm.getCurrentModel_NameOrIdentifier() == "[No Name]" && !newFormWithNoChanges)
                {
                    cancelOperation = new saveDialog(ModelType.collectionFacility, true, false).ShowDialog().Parse<bool>(false);
                }
                else if (collectionFacForm.isChanged)
                {
                    if (collectionFacForm.hasIncompleteRequiredFields)
                        cancelOperation = new saveDialog(ModelType.collectionFacility, false, true).ShowDialog().Parse<bool>(false);
                    else
                    {
                        if (!collectionFacForm.trySave_model())
                            new oopsDialog("There was an error saving the current physician/facility record.", true, "") { Owner = this }.ShowDialog();
                    }
                }
            }

            if (!cancelOperation && session.recordSchema.physicianFacilitySettings.analysisFacility_data)
            {
                // Same handling, gated by analysisFacility_data.
                analysisFacForm.trySave_formState();

                if (analysisFacForm.dataEntryMode == FormEntryMode.New && !analysisFacForm.isChanged)
                    newFormWithNoChanges = true;
                else
                    newFormWithNoChanges = false;

                if (analysisFacForm.getCurrentModel_NameOrIdentifier() == "[No Name]" && !newFormWithNoChanges)
                {
                    cancelOperation = new saveDialog(ModelType.analysisFacility, true, false).ShowDialog().Parse<bool>(false);
                }
                else if (analysisFacForm.isChanged)
                {
                    if (analysisFacForm.hasIncompleteRequiredFields)
                        cancelOperation = new saveDialog(ModelType.analysisFacility, false, true).ShowDialog().Parse<bool>(false);
                    else
                    {
                        if (!analysisFacForm.trySave_model())
                            new oopsDialog("There was an error saving the current physician/facility record.", true, "") { Owner = this }.ShowDialog();
                    }
                }
            }

            if (!cancelOperation && session.recordSchema.physicianFacilitySettings.otherFacility_data)
            {
                // Same handling, gated by otherFacility_data.
                otherFacForm.trySave_formState();

                if (otherFacForm.dataEntryMode == FormEntryMode.New && !otherFacForm.isChanged)
                    newFormWithNoChanges = true;
                else
                    newFormWithNoChanges = false;

                if (otherFacForm.getCurrentModel_NameOrIdentifier() == "[No Name]" && !newFormWithNoChanges)
                {
                    cancelOperation = new saveDialog(ModelType.otherFacility, true, false).ShowDialog().Parse<bool>(false);
                }
                else if (otherFacForm.isChanged)
                {
                    if (otherFacForm.hasIncompleteRequiredFields)
                        cancelOperation = new saveDialog(ModelType.otherFacility, false, true).ShowDialog().Parse<bool>(false);
                    else
                    {
                        if (!otherFacForm.trySave_model())
                            new oopsDialog("There was an error saving the current physician/facility record.", true, "") { Owner = this }.ShowDialog();
                    }
                }
            }

            if (!cancelOperation)
            {
                // The reporting facility has no schema flag and no untouched-new-form exemption.
                // "[No Name]" always prompts, and missing required fields prompt even when nothing
                // changed. Only after both checks pass is a changed form saved.
                reportingFacForm.trySave_formState();

                if (reportingFacForm.getCurrentModel_NameOrIdentifier() == "[No Name]")
                {
                    cancelOperation = new saveDialog(ModelType.reportingFacility, true, false).ShowDialog().Parse<bool>(false);
                }
                else if (reportingFacForm.hasIncompleteRequiredFields)
                    cancelOperation = new saveDialog(ModelType.reportingFacility, false, true).ShowDialog().Parse<bool>(false);
                else if (reportingFacForm.isChanged)
                {
                    if (!reportingFacForm.trySave_model())
                        new oopsDialog("There was an error saving the current physician/facility record.", true, "") { Owner = this }.ShowDialog();
                }
            }

            //save app user/reporter
            if (!cancelOperation)
            {
                // The app user block runs last, and only if no earlier prompt cancelled.
                appUserForm.trySave_formState();

                if (appUserForm.dataEntryMode == FormEntryMode.New && !appUserForm.isChanged)
                    newFormWithNoChanges = true;
                else
                    newFormWithNoChanges = false;

                if (appUserForm.getCurrentModel_NameOrIdentifier() == "[No Name]" && !newFormWithNoChanges)
                {
                    cancelOperation = new saveDialog(ModelType.appUser, true, false).ShowDialog().Parse<bool>(false);
                    // This return exits right after the unnamed-user prompt. Because this is the
                    // final block, no other form is skipped by it.
                    return;
                }
                else if (appUserForm.isChanged)
                {
                    if (appUserForm.hasIncompleteRequiredFields)
                        cancelOperation = new saveDialog(ModelType.appUser, false, true).ShowDialog().Parse<bool>(false);
                    else
                    {
                        if (!appUserForm.trySave_model())
                            new oopsDialog("There was an error saving the current user/reporter record.", true, "") { Owner = this }.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Attempts to save active Lab Report. Triggers user prompts or other forms of user action when data prerequisites are not met.
        /// </summary>
        /// <returns>Returns true if save was successful and returns false if operation was canceled or unsuccessful. Operation will be canceled when save dialog prompt is ignored by user.</returns>
        internal bool TrySaveLabRecord(bool ignoreIncompleteFields = false)
        {
            // result starts true, so with no active record set, or an unchanged lab record, the
            // method reports success and callers go ahead.
            bool result = true;
            bool cancelOperation = false;
            bool newFormWithNoChanges = false;

            if (session.activeRecordSet != null)
            {
                labRecordForm.trySave_formState();

                // An untouched new record is treated as nothing to save, so the method returns
                // true without prompting.
                if (labRecordForm.dataEntryMode == FormEntryMode.New && !labRecordForm.isChanged)
                    newFormWithNoChanges = true;
                else
                    newFormWithNoChanges = false;

                if (labRecordForm.getCurrentModel_NameOrIdentifier() == "[No Name]" && !newFormWithNoChanges)
                {
                    // Whatever happens here, trySave_model is not called. A dialog result of true
                    // sets cancelOperation and the method returns false. A false or null result
                    // leaves result true.
                    cancelOperation = new saveDialog(ModelType.labRecord, true, false).ShowDialog().Parse<bool>(false);
                }
                else if (labRecordForm.isChanged)
                {
                    // ignoreIncompleteFields lets a caller skip the required-field prompt and save
                    // anyway; every call in this file uses the default of false.
                    if (!ignoreIncompleteFields && labRecordForm.hasIncompleteRequiredFields)
                        cancelOperation = new saveDialog(ModelType.labRecord, false, true).ShowDialog().Parse<bool>(false);
                    else
                    {
                        // result carries trySave_model's outcome, so a failed save both shows
                        // oopsDialog and returns false.
                        result = labRecordForm.trySave_model();
                        if (!result)
                            new oopsDialog("There was an error saving the current Lab Record.", true, "") { Owner = this }.ShowDialog();
                    }
                }
            }

            // Cancellation overrides result. For example, a changed record with missing fields
            // shows the prompt; if the dialog returns true, the method returns false and
            // NewRecordSet_Executed never opens waitDialog.
            if (cancelOperation)
                result = false;

            return result;
        }

        private void Export_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // All export work happens inside exportDialog; this handler only shows it modally.
            new exportDialog() { Owner = this }.ShowDialog();
        }

        /// <summary>
        /// Export needs an active record set with a non-blank fileName and friendlyName. The null
        /// check comes first, so the || short-circuit stops before those properties are read on a
        /// null set. After that, the usual three session values are checked.
        /// </summary>
        private void Export_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (session.activeRecordSet == null ||
                string.IsNullOrWhiteSpace(session.activeRecordSet.fileName) ||
                string.IsNullOrWhiteSpace(session.activeRecordSet.friendlyName))
            {
                e.CanExecute = false;
                return;
            }

            if (!string.IsNullOrWhiteSpace(session.regionAbbrev) &&
                !string.IsNullOrWhiteSpace(session.userId) &&
                !string.IsNullOrWhiteSpace(session.facilityId))
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// Opens the all-users export folder in the shell. Exceptions are logged with the path and
        /// not rethrown, so a failed launch ends quietly.
        /// </summary>
        private void OpenFolder_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string folderPath = appInstance.appData.allUsersExportPath;

            // The folder is checked again because it can disappear after CanExecute last ran.
            if (Directory.Exists(folderPath))
            {
                try
                {
                    // UseShellExecute = true makes Process.Start hand the directory path to the
                    // shell instead of trying to run it as an executable.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(folderPath) { UseShellExecute = true });
                }
                catch (Exception ex)
                {
                    logging.log_exception("MainWindow.OpenFolder_Executed() : Error opening Exports path in Explorer: \""+folderPath+"\".", ex);
                }
            }
        }

        private void OpenFolder_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is enabled only while the export folder exists. WPF re-queries
            // CanExecute on its own schedule, so the enabled state can briefly lag the file
            // system.
            if (Directory.Exists(appInstance.appData.allUsersExportPath))
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        private void ExitApplication_Click(object sender, RoutedEventArgs e)
        {
            // Close() raises the window's Closing event, and handlers of that event can cancel it
            // before the window closes.
            Close();
        }

        private void HelpDialog_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            new helpDialog { Owner = this }.ShowDialog();
        }

        private void HelpDialog_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Help is always available, with no dependence on session state.
            e.CanExecute = true;
        }

        private void AboutDialog_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            new aboutDialog { Owner = this }.ShowDialog();
        }

        private void AboutDialog_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // About is always available.
            e.CanExecute = true;
        }

        /// <summary>
        /// Runs only after settingsDialog is accepted. Reprocessing happens only when the lab
        /// record saves and either a non-blank new region was chosen or the below-detection value
        /// changed.
        /// </summary>
        private void Settings_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var dialog = new settingsDialog { Owner = this };

            if (dialog.ShowDialog() == true)
            {
                // The stored value is read before waitDialog applies anything, so the comparison
                // below is against the setting that was in force when the dialog closed.
                var oldBelowDetectionValue = session.settingsData.getSetting("BelowDetectionValue");

                // A region change whose new abbreviation is blank does not trigger reprocessing on
                // its own. A different below-detection value does, even when the region is
                // unchanged.
                if ((dialog.regionChanged && !string.IsNullOrWhiteSpace(dialog.newRegionAbbrev)) ||  //is new region selected
                    dialog.newBelowDetectionValue != oldBelowDetectionValue)  //is new belowDetectionValue
                {
                    var mainWindow = (MainWindow)Application.Current.MainWindow;

                    if (mainWindow.TrySaveLabRecord())
                    {
                        // waitDialog receives both change flags and both new values, so one pass
                        // can apply a region change and a below-detection change together.
                        new waitDialog(dialog.regionChanged,
                                       dialog.belowDetectionValueChanged,
                                       dialog.newRegionAbbrev,
                                       dialog.newBelowDetectionValue) { Owner = this }.ShowDialog();

                        // After a region change the view returns to the first tab, index 0.
                        if (dialog.regionChanged)
                            navigateToTab(0);
                    }
                }
            }
        }

        private void Settings_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Settings stay reachable even before a region, user or facility is set, which is how
            // those session values can first be filled in.
            e.CanExecute = true;
        }

        private void NextTab_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Moves forward with wrap-around. With 4 tabs and index 3, 3 + 1 = 4 reaches Count, so
            // selection goes to 0. With no tab selected (-1), the result is 0.
            int selectedIndex = tabControl.SelectedIndex + 1;
            if (selectedIndex >= tabControl.Items.Count)
                selectedIndex = 0;

            tabControl.SelectedIndex = selectedIndex;
            // Marking the command handled stops it from routing on to other handlers.
            e.Handled = true;
        }

        private void NextTab_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void PreviousTab_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Moves back with wrap-around. With 4 tabs and index 0, 0 - 1 = -1, so selection goes
            // to Count - 1 = 3. With no tab selected (-1), the result is -2 and also goes to the
            // last tab.
            int selectedIndex = tabControl.SelectedIndex - 1;
            if (selectedIndex < 0)
                selectedIndex = tabControl.Items.Count - 1;

            tabControl.SelectedIndex = selectedIndex;
            e.Handled = true;
        }

        private void PreviousTab_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Applies the same form chain as TrySaveAll before the window closes. Here each block is
        /// guarded by a null check on its form instead of a schema setting, so every form that
        /// exists is considered.
        /// </summary>
        private void Application_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            bool cancelOperation = false;
            bool newFormWithNoChanges = false;

            //save lab records
            if (session.activeRecordSet != null)
            {
                labRecordForm.trySave_formState();

                // Same untouched-new-form exemption as in TrySaveAll: an empty new lab record
                // neither prompts nor saves.
                if (labRecordForm.dataEntryMode == FormEntryMode.New && !labRecordForm.isChanged)
                    newFormWithNoChanges = true;
                else
                    newFormWithNoChanges = false;

                if (labRecordForm.getCurrentModel_NameOrIdentifier() == "[No Name]" && !newFormWithNoChanges)
                {
                    cancelOperation = new saveDialog(ModelType.labRecord, true, false).ShowDialog().Parse<bool>(false);
                }
                else if (labRecordForm.isChanged)
                    if (!labRecordForm.trySave_model())
                        new oopsDialog("There was an error saving the current Lab Record.", true, "") { Owner = this }.ShowDialog();
            }

            //save care physician
            if (!cancelOperation && carePhysForm != null)
            {
                // Same unnamed, required-field and save handling as TrySaveAll's care-physician
                // block.
                carePhysForm.trySave_formState();

                if (carePhysForm.dataEntryMode == FormEntryMode.New && !carePhysForm.isChanged)
                    newFormWithNoChanges = true;
                else
                    newFormWithNoChanges = false;

                if (carePhysForm.getCurrentModel_NameOrIdentifier() == "[No Name]" && !newFormWithNoChanges)
                {
                    cancelOperation = new saveDialog(ModelType.carePhysician, true, false).ShowDialog().Parse<bool>(false);
                }
                else if (carePhysForm.isChanged)
                {
                    if (carePhysForm.hasIncompleteRequiredFields)
                        cancelOperation = new saveDialog(ModelType.carePhysician, false, true).ShowDialog().Parse<bool>(false);
                    else
                    {
                        if (!carePhysForm.trySave_model())
                            new oopsDialog("There was an error saving the current physician/facility record.", true, "") { Owner = this }.ShowDialog();
                    }
                }
            }

            //save 'other' physician/facility & reporting facility
            if (!cancelOperation && otherPhysForm != null)
            {
                otherPhysForm.trySave_formState();

                if (otherPhysForm.dataEntryMode == FormEntryMode.New && !otherPhysForm.isChanged)
                    newFormWithNoChanges = true;
                else
                    newFormWithNoChanges = false;

                if (otherPhysForm.getCurrentModel_NameOrIdentifier() == "[No Name]" && !newFormWithNoChanges)
                {
                    cancelOperation = new saveDialog(ModelType.otherPhysician, true, false).ShowDialog().Parse<bool>(false);
                }
                else if (otherPhysForm.isChanged)
                {
                    if (otherPhysForm.hasIncompleteRequiredFields)
                        cancelOperation = new saveDialog(ModelType.otherPhysician, false, true).ShowDialog().Parse<bool>(false);
                    else
                    {
                        if (!otherPhysForm.trySave_model())
                            new oopsDialog("There was an error saving the current physician/facility record.", true, "") { Owner = this }.ShowDialog();
                    }
                }
            }

            if (!cancelOperation && collectionFacForm != null)
            {
                collectionFacForm.trySave_formState();

                if (collectionFacForm.dataEntryMode == FormEntryMode.New && !collectionFacForm.isChanged)
                    newFormWithNoChanges = true;
                else
                    newFormWithNoChanges = false;

                if (collectionFacForm.getCurrentModel_NameOrIdentifier() == "[No Name]" && !newFormWithNoChanges)
                {
                    cancelOperation = new saveDialog(ModelType.collectionFacility, true, false).ShowDialog().Parse<bool>(false);
                }
                else if (collectionFacForm.isChanged)
                {
                    if (collectionFacForm.hasIncompleteRequiredFields)
                        cancelOperation = new saveDialog(ModelType.collectionFacility, false, true).ShowDialog().Parse<bool>(false);
                    else
                    {
                        if (!collectionFacForm.trySave_model())
                            new oopsDialog("There was an error saving the current physician/facility record.", true, "") { Owner = this }.ShowDialog();
                    }
                }
            }

            if (!cancelOperation && analysisFacForm != null)
            {
                analysisFacForm.trySave_formState();

                if (analysisFacForm.dataEntryMode == FormEntryMode.New && !analysisFacForm.isChanged)
                    newFormWithNoChanges = true;
                else
                    newFormWithNoChanges = false;

                if (analysisFacForm.getCurrentModel_NameOrIdentifier() == "[No Name]" && !newFormWithNoChanges)
                {
                    cancelOperation = new saveDialog(ModelType.analysisFacility, true, false).ShowDialog().Parse<bool>(false);
                }
                else if (analysisFacForm.isChanged)
                {
                    if (analysisFacForm.hasIncompleteRequiredFields)
                        cancelOperation = new saveDialog(ModelType.analysisFacility, false, true).ShowDialog().Parse<bool>(false);
                    else
                    {
                        if (!analysisFacForm.trySave_model())
                            new oopsDialog("There was an error saving the current physician/facility record.", true, "") { Owner = this }.ShowDialog();
                    }
                }
            }

            if (!cancelOperation && otherFacForm != null)
            {
                otherFacForm.trySave_formState();

                if (otherFacForm.dataEntryMode == FormEntryMode.New && !otherFacForm.isChanged)
                    newFormWithNoChanges = true;
                else
                    newFormWithNoChanges = false;

                if (otherFacForm.getCurrentModel_NameOrIdentifier() == "[No Name]" && !newFormWithNoChanges)
                {
                    cancelOperation = new saveDialog(ModelType.otherFacility, true, false).ShowDialog().Parse<bool>(false);
                }
                else if (otherFacForm.isChanged)
                {
                    if (otherFacForm.hasIncompleteRequiredFields)
                        cancelOperation = new saveDialog(ModelType.otherFacility, false, true).ShowDialog().Parse<bool>(false);
                    else
                    {
                        if (!otherFacForm.trySave_model())
                            new oopsDialog("There was an error saving the current physician/facility record.", true, "") { Owner = this }.ShowDialog();
                    }
                }
            }

            if (!cancelOperation && reportingFacForm != null)
            {
                // As in TrySaveAll, the reporting facility prompts on "[No Name]" or missing
                // required fields whether or not it changed.
                reportingFacForm.trySave_formState();

                if (reportingFacForm.getCurrentModel_NameOrIdentifier() == "[No Name]")
                {
                    cancelOperation = new saveDialog(ModelType.reportingFacility, true, false).ShowDialog().Parse<bool>(false);
                }
                else if (reportingFacForm.hasIncompleteRequiredFields)
                    cancelOperation = new saveDialog(ModelType.reportingFacility, false, true).ShowDialog().Parse<bool>(false);
                else if (reportingFacForm.isChanged)
                {
                    if (!reportingFacForm.trySave_model())
                        new oopsDialog("There was an error saving the current physician/facility record.", true, "") { Owner = this }.ShowDialog();
                }
            }

            //save app user/reporter
            if (!cancelOperation && appUserForm != null)
            {
                // The app user block continues to the end here, with no early return, so the
                // e.Cancel check below always runs.
                appUserForm.trySave_formState();

                if (appUserForm.dataEntryMode == FormEntryMode.New && !appUserForm.isChanged)
                    newFormWithNoChanges = true;
                else
                    newFormWithNoChanges = false;

                if (appUserForm.getCurrentModel_NameOrIdentifier() == "[No Name]" && !newFormWithNoChanges)
                {
                    cancelOperation = new saveDialog(ModelType.appUser, true, false).ShowDialog().Parse<bool>(false);
                }
                else if (appUserForm.isChanged)
                {
                    if (appUserForm.hasIncompleteRequiredFields)
                        cancelOperation = new saveDialog(ModelType.appUser, false, true).ShowDialog().Parse<bool>(false);
                    else
                    {
                        if (!appUserForm.trySave_model())
                            new oopsDialog("There was an error saving the current user/reporter record.", true, "") { Owner = this }.ShowDialog();
                    }
                }
            }

            // Only a prompt that sets cancelOperation keeps the window open. A failed
            // trySave_model shows oopsDialog, yet closing continues.
            if(cancelOperation)
                e.Cancel = true;
        }

        private void btn_changeUser_Click(object sender, RoutedEventArgs e)
        {
            // The name shown in the window is refreshed from session.userDisplayName only when the
            // selector's result parses as true. A cancelled selection leaves the label unchanged.
            var userSelector = new selectUserDialog();
            if (userSelector.ShowDialog().Parse<bool>(false))
                txbl_userName.Text = session.userDisplayName;
        }

        private void dg_labRecords_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // With nothing selected there is no row to load. While a row is selected, a
            // double-click anywhere on the grid loads it, including on headers or empty space.
            if (dg_labRecords.SelectedItem == null)
                return;

            // The first selected item must be a DataRowView whose "Id" holds a string. The direct
            // cast throws for any other type, DBNull included.
            string id = (string)((DataRowView)dg_labRecords.SelectedItems[0])["Id"];
            labRecordForm.populateForm(id);
        }

        private void dg_labRecords_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (dg_labRecords.SelectedItem == null)
                return;

            // Key.Return is the Enter key. Enter loads the selected lab record the same way a
            // double-click does.
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                string id = (string)((DataRowView)dg_labRecords.SelectedItems[0])["Id"];
                labRecordForm.populateForm(id);

                // Handled stops the DataGrid's own Enter handling, which would otherwise move the
                // selection to the next row.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Loads the double-clicked user row into appUserForm, with the same DataRowView and string
        /// "Id" requirement as the lab-record grid.
        /// </summary>
        private void dg_appUsers_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (dg_appUsers.SelectedItem == null)
                return;

            string id = (string)((DataRowView)dg_appUsers.SelectedItems[0])["Id"];
            appUserForm.populateForm(id);
        }

        /// <summary>
        /// Enter on the users grid mirrors the double-click, and is marked handled to suppress the
        /// grid's own Enter behavior.
        /// </summary>
        private void dg_appUsers_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (dg_appUsers.SelectedItem == null)
                return;

            if(e.Key == Key.Return || e.Key == Key.Return)
            {
                string id = (string)((DataRowView)dg_appUsers.SelectedItems[0])["Id"];
                appUserForm.populateForm(id);

                e.Handled = true;
            }
        }

        /// <summary>
        /// The physician/facility grid mixes record types. The row's "physFacType" column picks
        /// which form loads the Id.
        /// </summary>
        private void dg_physFac_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (dg_physFac.SelectedItem == null)
                return;

            string id = (string)((DataRowView)dg_physFac.SelectedItems[0])["Id"];
            var modelType = (string)((DataRowView)dg_physFac.SelectedItems[0])["physFacType"];

            // The match is exact and case-sensitive. A type value not listed here loads nothing.
            switch(modelType)
            {
                case "carePhysician":
                    carePhysForm.populateForm(id);
                    break;

                case "otherPhysician":
                    otherPhysForm.populateForm(id);
                    break;

                case "collectionFacility":
                    collectionFacForm.populateForm(id);
                    break;

                case "analysisFacility":
                    analysisFacForm.populateForm(id);
                    break;

                case "otherFacility":
                    otherFacForm.populateForm(id);
                    break;

                case "reportingFacility":
                    reportingFacForm.populateForm(id);
                    break;
            }
        }
        #endregion
    }
}

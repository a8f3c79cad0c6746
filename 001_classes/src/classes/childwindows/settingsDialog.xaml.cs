/*
 * Settings window for picking a region and its detection-limit defaults, choosing and testing a
 * shared export folder, and replacing program data files from a folder or a zip archive. Region
 * and detection values are not saved here. They are left in the public new and changed fields, and
 * the save button closes with DialogResult true so the caller can read them. The export-folder
 * save and the data update act at once: one writes app.allUsersExportPath and session storage, the
 * other zips a backup and overwrites files under the data root, and both then close with
 * DialogResult false. Each select button enables its matching save or update button only on
 * success, so a selection must come before saving.
 */
using Microsoft.Win32;
using models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ookii.Dialogs.Wpf;
using System.IO.Compression;

namespace DorveDor
{
    /// <summary>
    /// Interaction logic for settingsDialog.xaml
    /// </summary>
    public partial class settingsDialog : Window
    {
        #region Global Variables

        // Enumerations
        private enum dataUpdateType { zipFile, directory };

        /// <summary>
        /// Shared singletons that the handlers below read and write: app supplies the export and
        /// data root paths, and session supplies the active region, country and loaded settings.
        /// </summary>
        private static appInstance app = appInstance.appData;
        private static sessionInstance session = sessionInstance.sessionData;

        // Settings variables
        private string currentRegionAbbrev = string.Empty;
        /// <summary>
        /// Public so the caller can read the chosen region after the dialog closes with
        /// DialogResult true.
        /// </summary>
        public string newRegionAbbrev = string.Empty;
        /// <summary>
        /// Set when the selection differs from the session region, ignoring case; nothing in this
        /// dialog sets it back to false.
        /// </summary>
        public bool regionChanged;

        /// <summary>
        /// Snapshot taken when the dialog opens, used only on save to decide
        /// belowDetectionValueChanged.
        /// </summary>
        private string currentBelowDetectionValue = string.Empty;
        public string newBelowDetectionValue = string.Empty;
        public bool belowDetectionValueChanged;

        /// <summary>
        /// Unlike the below value, no changed flag is kept for this one; on save
        /// newAboveDetectionValue simply holds the text box contents.
        /// </summary>
        public string currentAboveDetectionValue = string.Empty;
        public string newAboveDetectionValue = string.Empty;

        /// <summary>
        /// Tells btn_updateDataFiles_Click which source to read, and is set by whichever select
        /// button last succeeded; its default is zipFile, the first enum member.
        /// </summary>
        private dataUpdateType selectedUpdateSource;
        /// <summary>
        /// Stays empty unless the shared-documents exports folder exists when the dialog opens, so
        /// comparisons against it can only match once it has been found.
        /// </summary>
        private string defaultExportPath = string.Empty;
        private string selectedExportPath = string.Empty;
        /// <summary>
        /// Root folder that updates overwrite; the backup zip path is derived from it by text
        /// replacement.
        /// </summary>
        private string defaultDataPath = appInstance.appData.dataRootPath;
        private string selectedDataFilePath = string.Empty;
        private string selectedDataZipFilePath = string.Empty;

        #endregion

        /// <summary>
        /// Fills the controls from the session's region and detection settings, then works out
        /// whether the default-export-folder button should be offered.
        /// </summary>
        public settingsDialog()
        {
            InitializeComponent();

            geoRegion_viewModel region = new geoRegion_viewModel("", "Please Select ...");
            // Becomes the binding source for the window's controls.
            this.DataContext = region;

            // The combo box is only preselected when the session has a region; setting
            // SelectedValue can raise SelectionChanged, and because the value equals the session
            // region, regionChanged stays false.
            if (!String.IsNullOrWhiteSpace(session.regionAbbrev))
            {
                currentRegionAbbrev = session.regionAbbrev;
                this.combo_regionSelector.SelectedValue = currentRegionAbbrev;
            }

            // The text boxes start from the session's current values, which serve as the baseline
            // for the change test on save.
            this.currentBelowDetectionValue = session.settingsData.getSetting("BelowDetectionValue");
            this.currentAboveDetectionValue = session.settingsData.getSetting("AboveDetectionValue");
            this.tb_defaultBelowDetectionVal.Text = this.currentBelowDetectionValue;
            this.tb_defaultAboveDetectionVal.Text = this.currentAboveDetectionValue;

            combo_regionSelector.Focus();

            // CommonDocuments is the all-users documents folder, not the current user's own
            // documents folder.
            string windowsMyDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
            string defaultPath = windowsMyDocumentsPath + @"\LeadCare Reports\Exports";

            if (Directory.Exists(defaultPath))
            {
                this.defaultExportPath = defaultPath;
            }

            string currentPath = appInstance.appData.allUsersExportPath;
            this.txbl_currentExportLocation.Text = currentPath;

            // Comparison ignores case; if the default folder was not found, defaultExportPath is
            // empty and only an empty current path would match.
            if (currentPath.ToLower() == this.defaultExportPath.ToLower())
            {
                this.btn_selectDefaultExportLocation.IsEnabled = false;
            }
        }

        #region Settings-Facing Methods

        /// <summary>
        /// Reads the chosen item's value, flags a region change, and on a change loads that
        /// region's settings so the detection boxes show its defaults.
        /// </summary>
        private void combo_regionSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            valuedListItem entry = e.AddedItems[0] as valuedListItem;
            string value = entry.value;
            this.newRegionAbbrev = value;

            // The test ignores case, so "ab" and "AB" count as the same region.
            if (this.newRegionAbbrev.ToLower() != session.regionAbbrev.ToLower()) { this.regionChanged = true; }

            if (this.regionChanged && !String.IsNullOrWhiteSpace(this.newRegionAbbrev))
            {
                this.newBelowDetectionValue = string.Empty;
                this.newAboveDetectionValue = string.Empty;

                // A separate settingsData is built for the session's country and the new region
                // and loaded with the country's ISO3 code, so session.settingsData is left
                // untouched; only the new fields and text boxes receive its values.
                settingsData settingsData = new settingsData(session.countryISO2, entry.value);
                settingsData.load(session.activeCountry.ISO3);
                this.newBelowDetectionValue = settingsData.getSetting("BelowDetectionValue");
                this.newAboveDetectionValue = settingsData.getSetting("AboveDetectionValue");

                this.tb_defaultBelowDetectionVal.Text = this.newBelowDetectionValue;
                this.tb_defaultAboveDetectionVal.Text = this.newAboveDetectionValue;
            }
        }

        /// <summary>
        /// Copies the text boxes into the public fields, flags a below-value change, and sets
        /// DialogResult true, which closes the modal dialog.
        /// </summary>
        private void btn_saveRegionSettings_Click(object sender, RoutedEventArgs e)
        {
            this.newBelowDetectionValue = this.tb_defaultBelowDetectionVal.Text;
            // Plain ordinal string comparison, so "5" against "5.0" counts as a change even if the
            // numbers are equal.
            if (this.newBelowDetectionValue != this.currentBelowDetectionValue)
            {
                this.belowDetectionValueChanged = true;
            }

            this.newAboveDetectionValue = this.tb_defaultAboveDetectionVal.Text;

            this.DialogResult = true;
        }

        private void btn_selectExportLocation_Click(object sender, RoutedEventArgs e)
        {
            // State is cleared first, so a cancelled or rejected pick leaves the save button
            // disabled and no path staged.
            this.btn_saveNewExportLocation.IsEnabled = false;
            this.selectedExportPath = string.Empty;
            this.txbl_newExportLocation.Text = "[None Selected]";

            VistaFolderBrowserDialog fileDialog = new VistaFolderBrowserDialog();
            fileDialog.Description = "Select an Exports Folder";
            fileDialog.UseDescriptionForTitle = true;
            // The browser opens in the current export folder.
            fileDialog.SelectedPath = app.allUsersExportPath;
            bool? result = fileDialog.ShowDialog(this);

            if (result == true)
            {
                string reportingToFilePath = fileDialog.SelectedPath;

                if (Directory.Exists(reportingToFilePath))
                {
                    bool pathExists = false;
                    bool fileDeleted = false;

                    // Writability is tested by writing a small file and deleting it again; the
                    // folder is accepted only if both steps work.
                    string fileMessage = "This file can be deleted. This is a file-creation test by LeadCare Reporting software.";
                    try
                    {
                        // A write failure is only logged; the File.Exists check below decides the
                        // outcome.
                        File.WriteAllText(reportingToFilePath + @"\test_file.txt", fileMessage);
                    }
                    catch (Exception ex)
                    {
                        logging.log_exception("settingsDialog.btn_selectExportLocation_Click() : Error writing test file.", ex);
                    }

                    // Three outcomes: written and removed means accept; written but still present
                    // means reject and ask the user to remove it; never written means reject.
                    if (File.Exists(reportingToFilePath + @"\test_file.txt"))
                    {
                        pathExists = true;
                        File.Delete(reportingToFilePath + @"\test_file.txt");

                        if (File.Exists(reportingToFilePath + @"\test_file.txt"))
                        {
                            successDialog notice = new successDialog("File Access Denied", "This folder cannot be selected", "This program does not have access to the selected location. You may have to manually delete any test files written to the selected location.");
                            notice.Owner = this;
                            notice.ShowDialog();
                        }
                        else { fileDeleted = true; }
                    }
                    else
                    {
                        successDialog notice = new successDialog("File Access Denied", "This folder cannot be selected", "This program does not have access to the selected location. Files could not be written to the selected location.");
                        notice.Owner = this;
                        notice.ShowDialog();
                    }

                    // An accepted folder is staged for saving, and the default-folder button is
                    // disabled when the pick already is the default folder.
                    if (pathExists && fileDeleted)
                    {
                        this.btn_saveNewExportLocation.IsEnabled = true;
                        this.txbl_newExportLocation.Text = reportingToFilePath;
                        this.selectedExportPath = reportingToFilePath;

                        if (reportingToFilePath.ToLower() == this.defaultExportPath.ToLower())
                        {
                            this.btn_selectDefaultExportLocation.IsEnabled = false;
                        }
                        else { this.btn_selectDefaultExportLocation.IsEnabled = true; }
                    }
                }
                else { this.btn_saveNewExportLocation.IsEnabled = false; }
            }
        }

        /// <summary>
        /// Stages the shared default exports folder, but only if it exists; when it already is the
        /// current export path, any pending selection is cleared instead, because saving would
        /// change nothing.
        /// </summary>
        private void btn_selectDefaultExportLocation_Click(object sender, RoutedEventArgs e)
        {
            string windowsMyDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
            string defaultPath = windowsMyDocumentsPath + @"\LeadCare Reports\Exports";

            if (Directory.Exists(defaultPath))
            {
                if (app.allUsersExportPath.ToLower() == defaultPath.ToLower())
                {
                    this.btn_saveNewExportLocation.IsEnabled = false;
                    this.selectedExportPath = string.Empty;
                    this.txbl_newExportLocation.Text = "[None Selected]";
                }
                else
                {
                    this.btn_saveNewExportLocation.IsEnabled = true;
                    this.selectedExportPath = defaultPath;
                    this.txbl_newExportLocation.Text = defaultPath;
                }
            }
        }

        /// <summary>
        /// Requires a non-blank staged path that still exists, writes it to app.allUsersExportPath,
        /// and persists it through session storage; the dialog then closes with DialogResult false
        /// even though the path was saved.
        /// </summary>
        private void btn_saveNewExportLocation_Click(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrWhiteSpace(this.selectedExportPath) && Directory.Exists(this.selectedExportPath))
            {
                app.allUsersExportPath = this.selectedExportPath;
                session.updateSessionStorageObject();
                this.DialogResult = false;
            }
        }

        /// <summary>
        /// Backs up the data root, overwrites it from the selected zip or folder, checks that data
        /// is still present, reports one of three outcomes, and closes.
        /// </summary>
        private void btn_updateDataFiles_Click(object sender, RoutedEventArgs e)
        {
            bool contentInDataFilesFolder = false;
            bool isErrors = false;
            string destFilePath = string.Empty;

            // Example: a root of C:\app\dataFiles gives a backup path of
            // C:\app\dataFiles_backup.zip beside it; Replace is case-sensitive and changes every
            // occurrence of the text in the path.
            string dataBackupPath = this.defaultDataPath.Replace("dataFiles", "dataFiles_backup.zip");

            // ZipFile.CreateFromDirectory throws if the target file already exists, so the
            // previous backup is removed first.
            if (File.Exists(dataBackupPath)) { File.Delete(dataBackupPath); }
            ZipFile.CreateFromDirectory(this.defaultDataPath, dataBackupPath);

            try
            {
                if (this.selectedUpdateSource == dataUpdateType.zipFile)
                {
                    using (ZipArchive archive = ZipFile.OpenRead(this.selectedDataZipFilePath))
                    {
                        string dataRootFullPath = Path.GetFullPath(this.defaultDataPath);
                        // A trailing separator is added so that the prefix test below cannot match
                        // a sibling folder such as dataFiles2.
                        if (!dataRootFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !dataRootFullPath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                        {
                            dataRootFullPath += Path.DirectorySeparatorChar;
                        }

                        foreach (ZipArchiveEntry entry in archive.Entries)
                        {
                            try
                            {
                                // Names ending in a slash are directory entries and are skipped;
                                // folders are created from each file's own path instead.
                                if (!entry.FullName.EndsWith(@"\") && !entry.FullName.EndsWith(@"/"))
                                {
                                    // Example: with root C:\app\dataFiles\, an entry "../x.txt"
                                    // resolves to C:\app\x.txt, fails the prefix test and throws;
                                    // the catch below logs it and marks the run as partial.
                                    destFilePath = Path.GetFullPath(Path.Combine(this.defaultDataPath, entry.FullName));
                                    if (!destFilePath.StartsWith(dataRootFullPath, StringComparison.OrdinalIgnoreCase))
                                    {
                                        throw new IOException("Compressed entry resolves outside of the data files folder.");
                                    }
                                    // Parent folders are created as needed, and existing files are
                                    // overwritten.
                                    Directory.CreateDirectory(Path.GetDirectoryName(destFilePath));
                                    entry.ExtractToFile(destFilePath, true);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failing entry does not stop the loop; isErrors later selects
                                // the partial-error message.
                                isErrors = true;
                                logging.log_exception("settingsDialog.btn_updateDataFiles_Click() : Error extracting compressed entry: " + entry.FullName + ".", ex);
                            }
                        }
                    }
                }
                else
                {
                    // False when any file in the tree failed to copy.
                    if (!settingsDialog.CopyAndOverwriteDirectory(this.selectedDataFilePath, this.defaultDataPath)) { isErrors = true; }
                }

                // Success needs at least one known data subfolder, or a top-level .rtf file, in
                // the data root after the update.
                if (Directory.Exists(this.defaultDataPath + @"\geodata") || Directory.Exists(this.defaultDataPath + @"\listdata") || Directory.Exists(this.defaultDataPath + @"\schemadata") || Directory.Exists(this.defaultDataPath + @"\settingsdata"))
                {
                    contentInDataFilesFolder = true;
                }
                else if (Directory.GetFiles(this.defaultDataPath, "*.rtf").Length > 0) { contentInDataFilesFolder = true; }
            }
            catch (Exception ex)
            {
                // Any exception in the try block counts as a full failure, whatever was written
                // before it.
                contentInDataFilesFolder = false;
                logging.log_exception("settingsDialog.btn_updateDataFiles_Click() : Error overwriting data files during update.", ex);
            }

            // Content with no errors means success with a restart notice; no content means
            // failure; content with entry or copy errors means partial failure.
            if (contentInDataFilesFolder && !isErrors)
            {
                //happiness
                successDialog notice = new successDialog("Update Success: Restart Required", "Program Data-Files were Updated.", "Please close and restart the application, for any changes to take effect.");
                notice.Owner = this;
                notice.ShowDialog();
            }
            else if (!contentInDataFilesFolder) //unhappiness
            {
                oopsDialog notice = new oopsDialog("There was an error updating data-files.", true, "");
                notice.Owner = this;
                notice.ShowDialog();
            }
            else //partial unhappiness/partial errors
            {
                oopsDialog notice = new oopsDialog("There was an error updating some data-files.", true, "");
                notice.Owner = this;
                notice.ShowDialog();
            }
                
            // The dialog closes after every outcome.
            DialogResult = false;
        }

        /// <summary>
        /// Lets the user pick a folder as the update source, accepting it only if it looks like a
        /// data folder and is not the data root itself.
        /// </summary>
        private void btn_selectDataFilesLocation_Click(object sender, RoutedEventArgs e)
        {
            this.btn_updateDataFiles.IsEnabled = false;
            this.txbl_dataFilesLocation.Text = "[Not Specified]";
            this.selectedDataFilePath = string.Empty;

            VistaFolderBrowserDialog fileDialog = new VistaFolderBrowserDialog();
            fileDialog.Description = "Select Location of Updated Program Data Files";
            fileDialog.UseDescriptionForTitle = true;
            // The browser opens in the export folder.
            fileDialog.SelectedPath = app.allUsersExportPath;
            bool? result = fileDialog.ShowDialog(this);

            if (result == true)
            {
                string reportingToFilePath = fileDialog.SelectedPath;

                if (Directory.Exists(reportingToFilePath))
                {
                    bool pathValid = false;

                    // The same content test is used after an update: a known subfolder or a
                    // top-level .rtf file.
                    if (Directory.Exists(reportingToFilePath + @"\geodata") || Directory.Exists(reportingToFilePath + @"\listdata") || Directory.Exists(reportingToFilePath + @"\schemadata") || Directory.Exists(reportingToFilePath + @"\settingsdata"))
                    {
                        pathValid = true;
                    }
                    else if (Directory.GetFiles(reportingToFilePath, "*.rtf").Length > 0) { pathValid = true; }

                    if (pathValid)
                    {
                        // Picking the data root itself is silently ignored: the update button
                        // stays disabled and the label stays "[Not Specified]".
                        if (reportingToFilePath.ToLower() != this.defaultDataPath.ToLower())
                        {
                            // Switching the source to a folder also resets the zip label;
                            // selectedUpdateSource alone decides which stored path the update
                            // reads.
                            this.selectedUpdateSource = dataUpdateType.directory;
                            this.btn_updateDataFiles.IsEnabled = true;
                            this.txbl_dataFilesLocation.Text = reportingToFilePath;
                            this.txbl_dataZipFileLocation.Text = "[Not Specified]";
                            this.selectedDataFilePath = reportingToFilePath;
                        }
                    }
                    else
                    {
                        successDialog notice = new successDialog("Invalid Data Directory", "The Selected Directory is Not Valid", "The selected location does not appear to contain program data files.");
                        notice.Owner = this;
                        notice.ShowDialog();
                        this.btn_updateDataFiles.IsEnabled = false;
                        this.txbl_dataFilesLocation.Text = "[Not Specified]";
                        this.selectedDataFilePath = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Lets the user pick a zip file as the update source, accepting it if any entry name looks
        /// like program data.
        /// </summary>
        private void btn_selectDataZipFileLocation_Click(object sender, RoutedEventArgs e)
        {
            this.btn_updateDataFiles.IsEnabled = false;
            this.txbl_dataZipFileLocation.Text = "[Not Specified]";
            this.selectedDataZipFilePath = string.Empty;

            VistaOpenFileDialog fileDialog = new VistaOpenFileDialog();
            fileDialog.ShowReadOnly = false;
            fileDialog.Multiselect = false;
            fileDialog.CheckFileExists = true;
            fileDialog.CheckPathExists = true;
            fileDialog.Title = "Select Zip-File Containing Updated Program Data";
            fileDialog.InitialDirectory = app.allUsersExportPath;
            fileDialog.Filter = "Zip files (*.zip)|*.zip|All files (*.*)|*.*";
            fileDialog.DefaultExt = "zip";
            bool? result = fileDialog.ShowDialog(this);

            if (result == true)
            {
                string buildingFromFilePath = fileDialog.FileName;

                if (File.Exists(buildingFromFilePath))
                {
                    bool validFile = false;

                    try
                    {
                        bool rtfFound = false;
                        bool eulaFound = false;
                        bool helpFound = false;
                        bool geodataFound = false;
                        bool listdataFound = false;
                        bool schemadataFound = false;
                        bool settingsdataFound = false;

                        // Only entry names are scanned; nothing is extracted at this point.
                        using (ZipArchive archive = ZipFile.OpenRead(buildingFromFilePath))
                        {
                            foreach (ZipArchiveEntry entry in archive.Entries)
                            {
                                // Name is the last path segment, so an .rtf at any depth counts,
                                // and since eula.rtf and help.rtf also end in .rtf, any .rtf entry
                                // is enough on its own.
                                if (entry.Name.ToLower().EndsWith(".rtf")) { rtfFound = true; }
                                if (entry.FullName == @"eula.rtf") { eulaFound = true; }
                                if (entry.FullName == @"help.rtf") { helpFound = true; }
                                // The folder tests need a forward slash and match anywhere in the
                                // path, so "x/geodata/a.csv" counts, while a name using a
                                // backslash does not.
                                if (entry.FullName.ToLower().Contains("geodata/")) { geodataFound = true; }
                                if (entry.FullName.ToLower().Contains("listdata/")) { listdataFound = true; }
                                if (entry.FullName.ToLower().Contains("schemadata/")) { schemadataFound = true; }
                                if (entry.FullName.ToLower().Contains("settingsdata/")) { settingsdataFound = true; }
                            }
                        }

                        // A single marker of any kind is enough to accept the archive.
                        if (geodataFound || listdataFound || settingsdataFound || schemadataFound || eulaFound || helpFound || rtfFound)
                        {
                            validFile = true;
                        }
                        else
                        {
                            validFile = false;
                            successDialog notice = new successDialog("Invalid Data Zip-File", "The Selected Zip-File is Not Valid", "The selected zip-file does not appear to contain program data files.");
                            notice.Owner = this;
                            notice.ShowDialog();
                        }
                    }
                    catch (Exception ex)
                    {
                        // An unreadable archive is logged without a message to the user, and the
                        // selection is cleared below.
                        validFile = false;
                        logging.log_exception("settingsDialog.btn_selectDataZipFileLocation_Click() : Error parsing contents of zip file.", ex);
                    }

                    if (validFile)
                    {
                        this.selectedUpdateSource = dataUpdateType.zipFile;
                        this.btn_updateDataFiles.IsEnabled = true;
                        this.txbl_dataZipFileLocation.Text = buildingFromFilePath;
                        this.txbl_dataFilesLocation.Text = "[Not Specified]";
                        this.selectedDataZipFilePath = buildingFromFilePath;
                    }
                    else
                    {
                        this.btn_updateDataFiles.IsEnabled = false;
                        this.txbl_dataZipFileLocation.Text = "[Not Specified]";
                        this.selectedDataZipFilePath = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Copies a folder tree into another folder, overwriting files of the same name and keeping
        /// files only present in the destination. Each failed file is logged and makes the result
        /// false. When the source or destination is missing, it returns true without copying
        /// anything.
        /// </summary>
        private static bool CopyAndOverwriteDirectory(string sourceDir, string destDir)
        {
            bool retBool = true;
            string destFilePath = string.Empty;
            string recursiveDir = string.Empty;

            DirectoryInfo dir = new DirectoryInfo(sourceDir);

            if (dir.Exists && Directory.Exists(destDir))
            {
                FileInfo[] files = dir.GetFiles();
                foreach (FileInfo file in files)
                {
                    try
                    {
                        destFilePath = Path.Combine(destDir, file.Name);
                        file.CopyTo(destFilePath, true);
                    }
                    catch (Exception ex)
                    {
                        retBool = false;
                        logging.log_exception("settingsDialog.CopyAndOverwriteDirectory() : Error copying file: " + file.Name + ".", ex);
                    }
                }

                DirectoryInfo[] subDirs = dir.GetDirectories();

                if (subDirs.Length > 0)
                {
                    foreach (DirectoryInfo subDir in subDirs)
                    {
                        recursiveDir = Path.Combine(destDir, subDir.Name);
                        // The subfolder is created before recursing, so the existence check in the
                        // recursive call passes.
                        Directory.CreateDirectory(recursiveDir);
                        if (!CopyAndOverwriteDirectory(subDir.FullName, recursiveDir)) { retBool = false; }
                    }
                }
            }

            return retBool;
        }

        #endregion

        #region Other Logic

        /// <summary>
        /// Closes the dialog with nothing saved.
        /// </summary>
        private void btn_settingsCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        #endregion

        #region Subtab-Interaction

        /// <summary>
        /// Moves to the next sub-tab and wraps at the end: with three tabs, index 2 goes to 0.
        /// </summary>
        private void NextSubTab_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            int subTabIndex = this.subTabControl.SelectedIndex + 1;

            if (subTabIndex >= this.subTabControl.Items.Count)
            {
                subTabIndex = 0;
            }

            this.subTabControl.SelectedIndex = subTabIndex;
        }

        /// <summary>
        /// The command is always available.
        /// </summary>
        private void NextSubTab_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Moves to the previous sub-tab and wraps at the start: index 0, or -1 when nothing is
        /// selected, goes to the last tab.
        /// </summary>
        private void PreviousSubTab_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            int subTabIndex = this.subTabControl.SelectedIndex - 1;

            if (subTabIndex < 0)
            {
                subTabIndex = this.subTabControl.Items.Count - 1;
            }

            this.subTabControl.SelectedIndex = subTabIndex;
        }

        /// <summary>
        /// The command is always available.
        /// </summary>
        private void PreviousSubTab_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion
    }
}

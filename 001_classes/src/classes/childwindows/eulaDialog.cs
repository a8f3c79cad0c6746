/*
 * Shows the EULA as rich text and lets the user save a copy of it. The constructor looks up the
 * EULA file name setting and joins it to the app data root. It loads the file into the RichTextBox
 * only if the file exists and is non-empty; otherwise it logs and returns. The full path is kept
 * in a field so the save handler can copy that same file, unchanged, to a location picked in a
 * save dialog.
 */
using System;
using System.Windows;
using System.Linq;
using System.IO;
using System.Windows.Controls;

namespace DorveDor
{
    /// <summary>
    /// Interaction logic for eulaDialog.xaml
    /// </summary>
    public partial class eulaDialog : Window
    {
        /// <summary>
        /// This holds the full path of the EULA file and is set only when the setting is non-blank.
        /// It stays null otherwise, and File.Exists(null) then returns false, so saving does
        /// nothing.
        /// </summary>
        string fullyQualified_eulaFileName;

        public eulaDialog()
        {
            InitializeComponent();

            string eulaFileName = string.Empty;
            appInstance app = appInstance.appData;
            sessionInstance session = sessionInstance.sessionData;
            // SingleOrDefault expects at most one setting with this lowercase name and throws if
            // two settings match.
            models.settingItem eulaFileNameSetting = session.settingsData.settings.SingleOrDefault(x => x.name.ToLower() == "eulafilename");
            eulaFileName = eulaFileNameSetting.value;
            if(!String.IsNullOrWhiteSpace(eulaFileName))
            {
                fullyQualified_eulaFileName = app.dataRootPath + "\\" + eulaFileName;
                FileInfo eulaFile = new FileInfo(fullyQualified_eulaFileName);
                if (eulaFile.Exists)
                {
                    if (eulaFile.Length > 0)
                    {
                        try
                        {
                            using (FileStream fs = new FileStream(fullyQualified_eulaFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                            {
                                // Selecting all content first makes Selection.Load replace the
                                // whole document instead of inserting at the caret.
                                rtb_eulaViewer.SelectAll();
                                rtb_eulaViewer.Selection.Load(fs, System.Windows.DataFormats.Rtf);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Each failure branch logs and returns from the constructor, leaving
                            // the dialog open without loaded content.
                            logging.log_exception("eulaDialog : File read error. Exception thrown. File : \"" + eulaFileName + "\".", ex);
                            return;
                        }
                    }
                    else
                    {
                        logging.log_exception("eulaDialog : Zero-length EULA file \"" + eulaFileName + "\".", null);
                        return;
                    }
                }
                else
                {
                    logging.log_exception("eulaDialog : File not found : \"" + eulaFileName + "\".", null);
                    return;
                }
            }
        }

        private void btn_eulaDialogSave_Click(object sender, RoutedEventArgs e)
        {
            string startingDir;

            try
            {
                // The save dialog starts in the user's documents folder. If that fails or is
                // missing, it falls back to c:\, then d:\, and finally to no initial directory, so
                // the dialog uses its own default.
                startingDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            catch (Exception)
            {
                startingDir = @"c:\";
            }

            if (!Directory.Exists(startingDir))
            {
                startingDir = @"d:\";
                if (!Directory.Exists(startingDir))
                {
                    startingDir = string.Empty;
                }
            }

            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            if (!string.IsNullOrEmpty(startingDir))
            {
                saveFileDialog.InitialDirectory = startingDir;
            }


            // The filter and extension keep the save as .rtf, because the handler copies the raw
            // file with no conversion.
            saveFileDialog.FileName = "DorveDor_LeadCareReports_EULA.rtf";
            saveFileDialog.DefaultExt = ".rtf";
            saveFileDialog.Filter = "Rich Text Documents|*.rtf";
            bool? result = saveFileDialog.ShowDialog();

            if (result == true)
            {
                string fullyQualified_destinationFile = string.Empty;
                fullyQualified_destinationFile = saveFileDialog.FileName;

                if(File.Exists(fullyQualified_eulaFileName))
                {
                    try
                    {
                        // Passing overwrite: true replaces an existing destination; the save
                        // dialog's overwrite prompt stands as the user's confirmation.
                        File.Copy(fullyQualified_eulaFileName, fullyQualified_destinationFile, true);
                    }
                    catch (Exception ex)
                    {
                        logging.log_exception("eulaDialog.btn_eulaDialogSave_Click : Exception thrown.", ex);
                        oopsDialog oopsDld = new oopsDialog("An error was encountered saving this file.", true, "")
                                                { Owner = this };
                        oopsDld.ShowDialog();
                    }
                }
            }
        }

        private void btn_eulaDialogOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}

/*
 * Looks up a help file name in the session settings, resolves it under the application's data root
 * and, when that file exists and is not empty, loads it as RTF into the rich text viewer. A
 * missing, empty or unreadable file is logged and the viewer is left as it was. The resolved path
 * is kept in a field so the save button can copy the same file to a location the user picks.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Linq;

namespace DorveDor
{
    public partial class helpDialog : Window
    {
        /// <summary>
        /// Stays null when the setting is blank, and then the save button copies nothing because
        /// File.Exists returns false for null.
        /// </summary>
        string fullyQualified_helpFileName = null;

        public helpDialog()
        {
            this.InitializeComponent();

            string helpFileName = string.Empty;
            // Setting names are matched without regard to case through ToLower, and
            // SingleOrDefault throws if more than one setting matches.
            helpFileName = sessionInstance.sessionData.settingsData.settings.SingleOrDefault(x => x.name.ToLower() == "helpfilename").value;

            if (!string.IsNullOrWhiteSpace(helpFileName))
            {
                fullyQualified_helpFileName = appInstance.appData.dataRootPath + "\\" + helpFileName;

                FileInfo helpFileInfo = new FileInfo(fullyQualified_helpFileName);
                if (helpFileInfo.Exists == true)
                {
                    if (helpFileInfo.Length > 0)
                    {
                        try
                        {
                            using (FileStream fs = new FileStream(fullyQualified_helpFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                            {
                                // Selecting everything first makes Load replace the whole document
                                // instead of inserting at the caret.
                                rtb_helpViewer.SelectAll();
                                rtb_helpViewer.Selection.Load(fs, DataFormats.Rtf);
                            }
                        }
                        catch (Exception ex)
                        {
                            logging.log_exception("helpDialog : File read error. Exception thrown. File : \"" + helpFileName + "\".", ex);
                        }
                    }
                    else
                    {
                        logging.log_exception("helpDialog : Zero-length help file \"" + helpFileName + "\".", null);
                        return;
                    }
                }
                else
                {
                    logging.log_exception("helpDialog : File not found : \"" + helpFileName + "\".", null);
                }
            }
        }


        private void btn_helpDialogSave_Click(object sender, RoutedEventArgs e)
        {
            string savePath = string.Empty;
            try
            {
                // Fallback order for the start folder: the user's documents folder, then c:\ if
                // that lookup throws, then d:\ if the chosen folder does not exist, and otherwise
                // no initial directory at all.
                savePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            }
            catch (Exception)
            {
                savePath = @"c:\";
            }
            if (Directory.Exists(savePath) == false)
            {
                savePath = @"d:\";
                if (Directory.Exists(savePath) == false)
                {
                    savePath = string.Empty;
                }
            }

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            if (string.IsNullOrEmpty(savePath) == false)
            {
                saveFileDialog.InitialDirectory = savePath;
            }

            saveFileDialog.FileName = "DorveDor_LeadCareReports_Help.rtf";
            saveFileDialog.DefaultExt = ".rtf";
            saveFileDialog.Filter = "Rich Text Documents|*.rtf";

            bool? userClickedOK = saveFileDialog.ShowDialog();
            if (userClickedOK == true)
            {
                string savedFileName = saveFileDialog.FileName;

                // The copy overwrites an existing target because the user already chose that name
                // in the save dialog; a failure is logged and shown in the error dialog.
                if (File.Exists(fullyQualified_helpFileName))
                {
                    try
                    {
                        File.Copy(fullyQualified_helpFileName, savedFileName, true);
                    }
                    catch (System.Exception exc)
                    {
                        logging.log_exception("helpDialog.btn_helpDialogSave_Click : Exception thrown.", exc);

                        oopsDialog _oopsDialog = new oopsDialog("An error was encountered saving this file.")
                        {
                            Owner = this
                        };
                        _oopsDialog.ShowDialog();
                    }
                }
            }
        }


        private void btn_helpDialogOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}

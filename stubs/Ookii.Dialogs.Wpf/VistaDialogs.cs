// Stand-in for the Ookii.Dialogs.Wpf package, which no registry here serves: only the members that
// settingsDialog.xaml.cs calls, handing on to WPF's own Microsoft.Win32 folder and file dialogs.
using System.Windows;

namespace Ookii.Dialogs.Wpf
{
    /// <summary>
    /// Folder picker; the description becomes the dialog's title.
    /// </summary>
    public class VistaFolderBrowserDialog
    {
        public string Description { get; set; }
        public bool UseDescriptionForTitle { get; set; }
        public string SelectedPath { get; set; }

        public bool? ShowDialog(Window owner)
        {
            Microsoft.Win32.OpenFolderDialog dialog = new Microsoft.Win32.OpenFolderDialog
            {
                Title = UseDescriptionForTitle ? Description : null,
                InitialDirectory = SelectedPath
            };
            bool? result = dialog.ShowDialog(owner);
            if (result == true)
                SelectedPath = dialog.FolderName;
            return result;
        }
    }

    /// <summary>
    /// File picker.
    /// </summary>
    public class VistaOpenFileDialog
    {
        public bool ShowReadOnly { get; set; }
        public bool Multiselect { get; set; }
        public bool CheckFileExists { get; set; }
        public bool CheckPathExists { get; set; }
        public string Title { get; set; }
        public string InitialDirectory { get; set; }
        public string Filter { get; set; }
        public string DefaultExt { get; set; }
        public string FileName { get; set; }

        public bool? ShowDialog(Window owner)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog
            {
                ShowReadOnly = ShowReadOnly,
                Multiselect = Multiselect,
                CheckFileExists = CheckFileExists,
                CheckPathExists = CheckPathExists,
                Title = Title,
                InitialDirectory = InitialDirectory,
                Filter = Filter,
                DefaultExt = DefaultExt,
                FileName = FileName
            };
            bool? result = dialog.ShowDialog(owner);
            // Only FileName is copied back, which with Multiselect set is the first chosen file;
            // this stub has no FileNames, unlike the Ookii.Dialogs.Wpf dialog, which lists every
            // chosen file there.
            if (result == true)
                FileName = dialog.FileName;
            return result;
        }
    }
}

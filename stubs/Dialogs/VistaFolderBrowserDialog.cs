// Replacement for Ookii.Dialogs.Wpf's VistaFolderBrowserDialog, which no registry serves here,
// called members only: it shows the WinForms folder dialog.
using System.Windows.Forms;

namespace Ookii.Dialogs.Wpf
{
    public class VistaFolderBrowserDialog
    {
        public string SelectedPath { get; set; }

        public bool? ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog { SelectedPath = SelectedPath ?? string.Empty })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return false;
                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }
    }
}

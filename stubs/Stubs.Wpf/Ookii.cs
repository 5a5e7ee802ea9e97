// Stand-in for the Ookii.Dialogs.Wpf package (not served by the registry): the folder picker, over
// the Windows Forms FolderBrowserDialog.
using System.Windows.Forms;

namespace Ookii.Dialogs.Wpf
{
    public class VistaFolderBrowserDialog
    {
        public string SelectedPath { get; private set; }

        public bool? ShowDialog()
        {
            using var dialog = new FolderBrowserDialog();
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return false;
            }

            SelectedPath = dialog.SelectedPath;
            return true;
        }
    }
}

using System.Windows;

namespace FileFusion.View.Dialogs
{
    /// <summary>
    /// A dialog with title, glyph, description and buttons (GeneralDialogViewModel). The first
    /// button closes it with OK, the second with Cancel (AbMessageBox reads the DialogResult).
    /// </summary>
    public partial class GeneralDialog : Window
    {
        public GeneralDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}

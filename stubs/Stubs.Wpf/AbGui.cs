// Stand-in for the AbGui library's message box: shows a dialog modally over the main window.
using System.Threading.Tasks;
using System.Windows;

namespace AbGui.Controls.Dialogs.AbMessageBox
{
    public static class AbMessageBox
    {
        /// <summary>
        /// Shows a window as it is, or any other element inside a plain window owned by the main
        /// window. The dialog closes itself by setting its window's DialogResult: true gives OK,
        /// anything else Cancel.
        /// </summary>
        public static Task<MessageBoxResult> ShowInternalAsync(FrameworkElement dialog)
        {
            var window = dialog as Window ?? new Window
            {
                Content = dialog,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
            };

            var owner = Application.Current?.MainWindow;
            if (owner != null && owner != window && owner.IsLoaded)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            var result = window.ShowDialog() == true ? MessageBoxResult.OK : MessageBoxResult.Cancel;
            return Task.FromResult(result);
        }
    }
}

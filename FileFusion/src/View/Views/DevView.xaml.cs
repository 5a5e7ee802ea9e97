using System.Windows.Controls;

namespace FileFusion.View.Views
{
    /// <summary>
    /// The developer page, shown in debug mode only; its DataContext is the DevViewViewModel.
    /// </summary>
    public partial class DevView : UserControl
    {
        public DevView() { InitializeComponent(); }
    }
}

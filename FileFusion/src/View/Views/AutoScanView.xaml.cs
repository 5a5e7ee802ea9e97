using System.Windows.Controls;

namespace FileFusion.View.Views
{
    /// <summary>
    /// The AutoScan page; its DataContext is the AutoScanViewModel.
    /// </summary>
    public partial class AutoScanView : UserControl
    {
        public AutoScanView() { InitializeComponent(); }
    }
}

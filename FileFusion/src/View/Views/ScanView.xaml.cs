using System.Windows.Controls;

namespace FileFusion.View.Views
{
    /// <summary>
    /// The scan page: progress of the scan and the comparison of the ScanViewModel.
    /// </summary>
    public partial class ScanView : UserControl
    {
        public ScanView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace FileFusion.View.Views
{
    /// <summary>
    /// Interaction logic for DriveSelectionView.xaml
    /// </summary>
    public partial class DriveSelectionView : UserControl
    {
        /// <summary>
        /// All content is declared in the XAML; there is no code-behind logic.
        /// </summary>
        public DriveSelectionView() { InitializeComponent(); }
    }
}

using System.Windows.Controls;

namespace FileFusion.View.Views
{
    /// <summary>
    /// Interaction logic for FolderSelectionView.xaml
    /// </summary>
    public partial class FolderSelectionView : UserControl
    {
        /// <summary>
        /// All content is declared in the XAML; there is no code-behind logic.
        /// </summary>
        public FolderSelectionView() { InitializeComponent(); }
    }
}

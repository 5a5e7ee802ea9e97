using System.Windows.Controls;

namespace FileFusion.View.Views
{
    /// <summary>
    /// Interaction logic for UndoView.xaml
    /// </summary>
    public partial class UndoView : UserControl
    {
        /// <summary>
        /// All content is declared in the XAML; there is no code-behind logic.
        /// </summary>
        public UndoView() { InitializeComponent(); }
    }
}

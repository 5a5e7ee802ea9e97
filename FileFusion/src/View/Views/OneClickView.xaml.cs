using System.Windows.Controls;

namespace FileFusion.View.Views
{
    /// <summary>
    /// Interaction logic for OneClickView.xaml
    /// </summary>
    public partial class OneClickView : UserControl
    {
        /// <summary>
        /// All content is declared in the XAML; there is no code-behind logic.
        /// </summary>
        public OneClickView() { InitializeComponent(); }
    }
}

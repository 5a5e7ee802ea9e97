using System.Windows.Controls;

namespace FileFusion.View.Icons
{
    /// <summary>
    /// Interaction logic for Magnifier.xaml
    /// </summary>
    public partial class Magnifier : UserControl
    {
        /// <summary>
        /// Has no Color property, so its colours are fixed in the XAML.
        /// </summary>
        public Magnifier() { InitializeComponent(); }
    }
}

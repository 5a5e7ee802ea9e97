using System.Windows.Controls;

namespace FileFusion.View.Icons
{
    /// <summary>
    ///     Interaction logic for Undodetails.xaml
    /// </summary>
    public partial class UndoDetails : UserControl
    {
        /// <summary>
        /// The class name's casing must match x:Class in the XAML, not the file name.
        /// </summary>
        public UndoDetails()
        {
            InitializeComponent();
        }
    }
}

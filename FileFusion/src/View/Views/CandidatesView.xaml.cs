using System.Windows.Controls;

namespace FileFusion.View.Views
{
    /// <summary>
    /// The candidates page: the duplicate blocks of a scan in the CandidatesViewModel.
    /// </summary>
    public partial class CandidatesView : UserControl
    {
        public CandidatesView()
        {
            InitializeComponent();
        }
    }
}

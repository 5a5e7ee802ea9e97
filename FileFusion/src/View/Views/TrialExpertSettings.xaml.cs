/*
 * User control code-behind that only builds its XAML-defined content when constructed.
 */
using System.Windows.Controls;

namespace FileFusion.View.Views {
    public partial class TrialExpertSettings : UserControl {
        public TrialExpertSettings() {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace FileFusion.View.Views
{
    /// <summary>
    /// The settings page: sections General, AutoScan and Advanced of the SettingsViewModel.
    /// </summary>
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}

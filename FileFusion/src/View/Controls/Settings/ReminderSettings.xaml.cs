/*
 * Code-behind for a settings panel that only loads its XAML, which holds all of its content.
 */
using FileFusion.Model;
using System.Windows.Controls;

namespace FileFusion.View.Controls.Settings
{
    /// <summary>
    /// Interaktionslogik für ReminderSettings.xaml
    /// </summary>
    public partial class ReminderSettings : UserControl
    {
        public ReminderSettings()
        {
            InitializeComponent();
        }
    }
}

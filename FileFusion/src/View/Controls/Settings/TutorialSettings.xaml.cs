/*
 * Code-behind for a settings panel that only loads its XAML, which holds all of its content.
 */
using FileFusion.Model;
using System.Windows.Controls;

namespace FileFusion.View.Controls.Settings
{
    /// <summary>
    /// Interaktionslogik für TutorialSettings.xaml
    /// </summary>
    public partial class TutorialSettings : UserControl
    {
        public TutorialSettings()
        {
            InitializeComponent();
        }
    }
}

using System.Windows;

namespace FileFusion.View.Windows
{
    /// <summary>
    /// The tutorial window that MainViewModel opens; its content comes with the tutorial.
    /// </summary>
    public partial class TutorialWindow : Window
    {
        public TutorialWindow()
        {
            InitializeComponent();
        }
    }
}

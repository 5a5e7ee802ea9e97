using System.Windows;
using AbDefault;
using FileFusion.ViewModel.ViewModels;

namespace FileFusion.View.Windows
{
    /// <summary>
    /// Plays the tutorial video; the view model gets the player once the window has loaded and
    /// stops it when the window closes.
    /// </summary>
    public partial class TutorialWindow : Window
    {
        public TutorialWindow()
        {
            InitializeComponent();
            var viewModel = new TutorialViewModel(App.Settings, AbstractApplication.Language, AbstractApplication.Log);
            DataContext = viewModel;
            Loaded += (sender, e) => viewModel.InitMediaPlayerCommand.Execute(player);
            Closing += (sender, e) => viewModel.StopCommand.Execute(null);
        }
    }
}

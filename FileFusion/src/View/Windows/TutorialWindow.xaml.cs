using System.Windows;
using AbDefault;
using FileFusion.ViewModel.ViewModels;

namespace FileFusion.View.Windows
{
    /// <summary>
    /// Plays the tutorial video; the view model gets the player before it loads (playback starts
    /// on its Loaded) and stops it when the window closes.
    /// </summary>
    public partial class TutorialWindow : Window
    {
        public TutorialWindow()
        {
            InitializeComponent();
            var viewModel = new TutorialViewModel(App.Settings, AbstractApplication.Language, AbstractApplication.Log);
            DataContext = viewModel;
            viewModel.InitMediaPlayerCommand.Execute(player);
            Closing += (sender, e) => viewModel.StopCommand.Execute(null);
        }
    }
}

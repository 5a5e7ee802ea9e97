/*
 * Starts the deduplication run once the view has both loaded and received its data context,
 * whichever of the two events comes second. The run first starts a pulsating animation on the UI
 * thread and waits one second on a pool thread. It then hands the animation to the
 * DeduplicationViewModel and executes that view model's ExecuteReplaceCommand.
 */
using FileFusion.ViewModel.ViewModels;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace FileFusion.View.Views
{
    /// <summary>
    /// Interaction logic for DeduplicationView.xaml
    /// </summary>
    public partial class DeduplicationView : UserControl
    {
        /// <summary>
        /// Loaded and DataContextChanged can fire in either order, so each handler records its
        /// event and checks both flags.
        /// </summary>
        private bool loaded;
        private bool contextChanged;
        /// <summary>
        /// Set once the run has been queued, so later Loaded or DataContextChanged events never
        /// start it a second time.
        /// </summary>
        private bool completed;
        public DeduplicationView()
        {
            InitializeComponent();
            Loaded += ViewLoaded;
            DataContextChanged += ViewDataContextChanged;
        }

        private void ViewLoaded(object sender, RoutedEventArgs e)
        {
            loaded = true;

            // Loaded can fire again if the view is re-added to the visual tree; completed prevents
            // a second run.
            if (loaded && contextChanged && !completed)
            {
                // Runs on a pool thread so the one-second Sleep does not block the UI thread.
                Task.Run(() => { StartDelayedOperation(); }) ;
                completed = true;
            }

        }

        private void ViewDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            contextChanged = true;

            if (loaded && contextChanged && !completed)
            {
                Task.Run(() => { StartDelayedOperation(); });
                completed = true;
            }
        }


        private void StartDelayedOperation()
        {
            // Invoke runs the call on the UI thread and waits for it, because the animation
            // element belongs to the UI thread.
            Dispatcher.Invoke(() =>
            {
                animation.StartPulsating();
            });
            
            // Lets the animation pulse for one second before the replace command starts.
            Thread.Sleep(1000);

            // The animation is assigned before the command runs, so the view model already holds
            // it during execution; the cast throws if DataContext is not a DeduplicationViewModel.
            Dispatcher.Invoke(() => ((DeduplicationViewModel)DataContext).PulsateAnimation = animation);
            Dispatcher.Invoke(() => ((DeduplicationViewModel)DataContext).ExecuteReplaceCommand.Execute(null));
        }
    }
}

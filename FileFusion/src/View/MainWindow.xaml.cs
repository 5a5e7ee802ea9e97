/*
 * Hosts one page at a time: MainViewModel.ViewChanged names a view, and OnViewChanged builds the
 * matching view and resolves its view model from the container scope, passing the change's payload
 * into the view model's constructor. Mediator tokens show, hide or toggle the navigation panel. A
 * close request from the window becomes the view model's close dialog unless a shutdown is under
 * way. On load the OneClick page is shown first and then the tutorial command runs.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Autofac;
using Autofac.Core;
using FileFusion.Model.Mediator;
using FileFusion.ViewModel.ViewModels;

namespace FileFusion.View
{
    using View = FileFusion.Model.Enum.View;

    /// <summary>
    /// The frame: menu, breadcrumb and the host of the page that MainViewModel.ViewChanged names.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly MainViewModel _viewModel;
        /// <summary>
        /// The scope that resolves each page's view model on every view change.
        /// </summary>
        private readonly ILifetimeScope _scope;

        public MainWindow(MainViewModel viewModel, NavigationPanelViewModel navigationPanelViewModel, ILifetimeScope scope)
        {
            InitializeComponent();
            _viewModel = viewModel;
            _scope = scope;
            DataContext = viewModel;
            BreadcrumbBar.DataContext = navigationPanelViewModel;

            _viewModel.ViewChanged += OnViewChanged;
            // Toggles on IsVisible, which is false while the panel or any ancestor is not shown,
            // so while the window is hidden a toggle always shows the panel.
            Mediator.Instance.Register(MediatorToken.ToggleNavigationPanel, _ => NavigationPanel.Visibility = NavigationPanel.IsVisible ? Visibility.Collapsed : Visibility.Visible);
            Mediator.Instance.Register(MediatorToken.HideNavigation, _ => NavigationPanel.Visibility = Visibility.Collapsed);
            Mediator.Instance.Register(MediatorToken.ShowNavigation, _ => NavigationPanel.Visibility = Visibility.Visible);
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Shown with no payload, so the dashboard view model is resolved without parameters.
            OnViewChanged(View.OneClick, null);
            // A parameter shows the tutorial only on the first start.
            _viewModel.OpenTutorialCommand.Execute(this);
        }

        /// <summary>
        /// A close from the window itself goes through the close dialog; the shutdown that follows
        /// closes it for good.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (_viewModel.IsShuttingDown) return;

            // The close is cancelled and the dialog command is queued with BeginInvoke, so it runs
            // after this handler returns rather than inside the closing window's event.
            e.Cancel = true;
            Dispatcher.BeginInvoke(new Action(() => _viewModel.RaiseCloseDialogCommand.Execute(null)));
        }

        /// <summary>
        /// Builds the page for the view and hands it the payload of the message that caused the
        /// change.
        /// </summary>
        private void OnViewChanged(View view, object parameter)
        {
            // ViewChanged can arrive off the UI thread, and Invoke rebuilds the page on the
            // dispatcher thread and waits until it is done.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => OnViewChanged(view, parameter));
                return;
            }

            FrameworkElement page = null;
            switch (view)
            {
                case View.OneClick:
                    page = CreatePage<Views.OneClickView, DashboardViewModel>(parameter);
                    break;
                case View.Drives:
                    page = CreatePage<Views.DriveSelectionView, DriveSelectionViewModel>(parameter);
                    break;
                case View.Folders:
                    page = CreatePage<Views.FolderSelectionView, FolderSelectionViewModel>(parameter);
                    break;
                case View.ConnectDriveView:
                    // This page gets no view model from the container and has no DataContext set
                    // here.
                    page = new Views.ConnectDriveView();
                    break;
                case View.ScanView:
                    page = CreatePage<Views.ScanView, ScanViewModel>(parameter);
                    break;
                case View.Candidates:
                    page = CreatePage<Views.CandidatesView, CandidatesViewModel>(parameter);
                    break;

                case View.Undo:
                    page = CreatePage<Views.UndoView, UndoViewModel>(parameter);
                    break;
                case View.UndoDetails:
                    page = CreatePage<Views.UndoDetailsView, UndoDetailsViewModel>(parameter);
                    break;

                case View.Deduplication:
                    page = CreatePage<Views.DeduplicationView, DeduplicationViewModel>(parameter);
                    break;
                case View.Report:
                    page = CreatePage<Views.ReportView, ReportViewModel>(parameter);
                    break;

                case View.AutoScan:
                    page = CreatePage<Views.AutoScanView, AutoScanViewModel>(parameter);
                    break;
                case View.DevView:
                    page = CreatePage<Views.DevView, DevViewViewModel>(parameter);
                    break;

                case View.Settings:
                case View.ExpertSettings:
                    // The payload is not passed here. SettingsViewModel and
                    // ExpertSettingsViewModel are single instances, so every settings page shows
                    // the same state, while ReminderSettingsViewModel is new each time.
                    var settingsPage = CreatePage<Views.SettingsView, SettingsViewModel>(null);
                    settingsPage.reminderSettings.DataContext = _scope.Resolve<ReminderSettingsViewModel>();
                    settingsPage.expertSettings.DataContext = _scope.Resolve<ExpertSettingsViewModel>();
                    // The view model takes a GoToSettingsViewItem's section itself; the old expert
                    // settings view stands for the Advanced section.
                    if (view == View.ExpertSettings)
                    {
                        ((SettingsViewModel)settingsPage.DataContext).SetSettingsViewCommand.Execute(Model.Enum.SettingItem.Advanced);
                    }
                    page = settingsPage;
                    break;

                case View.TrialExpired:
                    page = CreatePage<Views.TrialExpiredView, TrialExpiredViewModel>(parameter);
                    break;
                case View.TrialExpertSettings:
                    page = CreatePage<Views.TrialExpertSettings, TrialExpertSettingsViewModel>(parameter);
                    break;

                // An unlisted view leaves page null, which empties the host.
                default:
                    break;
            }

            PageHost.Content = page;
        }

        /// <summary>
        /// A page whose view model comes from the container; a constructor parameter that takes
        /// the payload's type gets the payload.
        /// </summary>
        private TView CreatePage<TView, TViewModel>(object parameter) where TView : FrameworkElement, new()
        {
            // The payload fills any constructor parameter whose type it is an instance of, so a
            // string payload fills a string parameter and also one declared as object.
            var parameters = parameter == null
                ? Enumerable.Empty<Parameter>()
                : new Parameter[] { new ResolvedParameter((p, _) => p.ParameterType.IsInstanceOfType(parameter), (_, _) => parameter) };

            // A new view is made each time. View models registered as single instances, such as
            // ScanViewModel, AutoScanViewModel and DevViewViewModel, are built on their first
            // resolve, so a payload given on a later view change never reaches their constructor.
            return new TView { DataContext = _scope.Resolve<TViewModel>(parameters) };
        }
    }
}

/*
 * Drives navigation between the main window's pages. Requests come in as hub messages, as
 * ChangeViewCommand clicks, or as ViewChanged events raised by mediator handlers. ChangeView does
 * one of three things: it sends locked pages to the buy screen, it asks for confirmation while
 * background work is busy, or it records the current page and payload as the previous one and sets
 * SelectedView. Setting SelectedView to a new value raises ViewChanged with the pending payload
 * and asks the mediator to update the breadcrumb. A busy counter, fed by IsBusyChanged messages,
 * also decides whether closing the window asks first.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using AbCommons;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.Models;
using AbCommons.ViewModels;
using AbGui.Controls.Dialogs.AbMessageBox;
using AbLanguage.Interface;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using FileFusion.Interfaces;
using FileFusion.Model;
using FileFusion.Model.Enum;
using FileFusion.Model.Mediator;
using FileFusion.Model.Messages;
using FileFusion.View.Dialogs;
using FileFusion.View.Windows;
using FileFusion.ViewModel.Dialogs;
using FusionGlobal.Models;

namespace FileFusion.ViewModel.ViewModels
{
    using View = FileFusion.Model.Enum.View;

    /// <summary>
    ///     MainViewModel aggregates Main-Window specific logic
    ///     Mostly used for navigation
    /// </summary>
    public partial class MainViewModel : BaseViewModel
    {
        readonly IMessageHub _messageHub;
        readonly IAbLog? _log;
        readonly ILanguage _language;
        readonly IConfigurationService _configurationService;
        readonly Dispatcher _dispatcher;
        readonly GeneralDialogViewModel.Factory _generalDialogVmFactory;
        readonly AppInformation _appInformation;
        readonly AppSettings _appSettings;
        /// <summary>
        /// Holds a View enum name as text; the page shown at start is OneClick.
        /// </summary>
        string _selectedView = View.OneClick.ToString();
        /// <summary>
        /// The page GoToPreviousView returns to; it stays null until the first navigation records
        /// one.
        /// </summary>
        string _lastView;
        /// <summary>
        /// Number of open busy states; while it is above zero, both navigation and closing ask for
        /// confirmation first.
        /// </summary>
        int _isBusyCounter;
        /// <summary>
        /// Taken from the last IsBusyChanged message; while it is true, ChangeViewCommand cannot
        /// execute.
        /// </summary>
        bool _isCancelling;
        /// <summary>
        /// The payload of the message that asked for the page change; handed on with ViewChanged.
        /// </summary>
        object _viewPayload;
        /// <summary>
        /// The payloads of the page shown and of _lastView, so going back rebuilds that page as it was.
        /// </summary>
        object _shownPayload, _lastPayload;

        public bool HasOwnedWindows => Application.Current.MainWindow.OwnedWindows.Count > 0;
        public bool IsLanvenexOnline => App.IsLanvenex;
        public bool IsDebug => _appInformation.DebugMode;
        public bool IsWebsite { get; }
        public bool ShowProBadge { get; }
        public int MenuItems { get; private set; }
        public bool IsShuttingDown { get; private set; }
        public string SelectedView
        {
            get => _selectedView;
            set
            {
                // The comparison is made before SetProperty, so ViewChanged fires only for a real
                // change; assigning the same name raises nothing.
                var changed = _selectedView != value;
                SetProperty(ref _selectedView, value);
                if (changed) RaiseViewChanged(value);
            }
        }


        #region Commands

        public ICommand ToggleNavigationPanelCommand { get; private set; }
        public ICommand ShutdownCommand { get; private set; }
        public ICommand RaiseCloseDialogCommand { get; private set; }
        public ICommand CancelShutdownCommand { get; private set; }
        public ICommand ChangeViewCommand { get; private set; }
        public ICommand OpenTutorialCommand { get; private set; }
        public ICommand OpenBuyScreenCommand { get; private set; }

        #endregion

        public MainViewModel(IAbLog log,
            IMessageHub messageHub,
            ILanguage language,
            AppInformation appInformation,
            AppSettings appSettings,
            IConfigurationService configurationService,
            Dispatcher dispatcher,
            GeneralDialogViewModel.Factory generalDialogVmFactory)
        {
            _log = log;
            _messageHub = messageHub;
            _language = language;
            _appInformation = appInformation;
            _appSettings = appSettings;
            _configurationService = configurationService;
            _dispatcher = dispatcher;
            _generalDialogVmFactory = generalDialogVmFactory;

            // register events
            ComponentDispatcher.EnterThreadModal += UpdateHasOwnedWindows;
            // Both events re-raise HasOwnedWindows, so bindings read the owned-window count again
            // whenever a thread-modal state starts or ends.
            ComponentDispatcher.LeaveThreadModal += UpdateHasOwnedWindows;

            IsWebsite = _appInformation.Purpose == Purpose.Website;
            // Any of these three cases locks AutoScan behind the buy screen in ChangeView.
            ShowProBadge = IsWebsite || App.IsLanvenex || App.IsLanvenexPrint;

            InitCommands();
            InitMenuItemCount();
            SubscribeToMessages();
            RegisterMediatorHandlers();
            // Keeps the menu selection in step when ViewChanged is raised by a mediator handler
            // rather than by the SelectedView setter.
            ViewChanged += SyncSelectedView;
        }

        void InitCommands()
        {
            // Navigation by command carries no payload and is disabled while a cancel is in
            // progress.
            ChangeViewCommand = new RelayCommandGeneric<View>(view => ChangeView(view, null), _ => !_isCancelling);
            ShutdownCommand = new RelayCommand(ShutdownApplication);
            CancelShutdownCommand = new RelayCommand(CancelShutdownApplication);
            RaiseCloseDialogCommand = new RelayCommand(RaiseCloseDialog);
            OpenTutorialCommand = new RelayCommand(OpenTutorial);
            OpenBuyScreenCommand = new RelayCommand(OpenBuyScreen);
        }

        void InitMenuItemCount()
        {
            // Debug mode shows one extra navigation entry, so MenuItems is 6 normally and 7 in
            // debug mode.
            var num = 6; //fixed amount of navigation items

            if (IsDebug)
            {
                num++;
            }

            MenuItems = num;
        }


        void SubscribeToMessages()
        {
            // Each message type hands on its own field as the payload for the target page;
            // GoToReportView and GoToUndoDetails fix the page themselves.
            _messageHub.Subscribe<GoToView>(msg => { ChangeView(msg.View, null); });
            _messageHub.Subscribe<GoToSettingsViewItem>(msg => { ChangeViewToSetting(msg.View, msg); });
            _messageHub.Subscribe<GoToViewWithAnalytics>(msg => { ChangeView(msg.View, msg.ScanAnalytics); });
            _messageHub.Subscribe<GoToViewWithConfig>(msg => { ChangeViewWithConfig(msg.View, msg.Configuration); });
            _messageHub.Subscribe<GoToReportView>(msg => { ChangeView(View.Report, msg.Analytics); });
            _messageHub.Subscribe<GoToUndoDetails>(msg => { ChangeView(View.UndoDetails, msg.ReversionContainer); });
            _messageHub.Subscribe<GoToPreviousView>(_ => { ChangeViewToPrevious(); });
            _messageHub.Subscribe<IsBusyChanged>(msg => { OnIsBusyChanged(msg.IsBusy, msg.IsCancelling); });
            // OpenBuyScreen and locked pages both reach the buy link by publishing this message.
            _messageHub.Subscribe<ShowBuyScreen>(_ => { InternetHelper.OpenUrl(Properties.Settings.Default.BuyLink); });
        }

        void OpenBuyScreen(object obj)
        {
            _messageHub.Publish(new ShowBuyScreen());
        }

        void UpdateHasOwnedWindows(object sender, EventArgs e)
        {
            InvokePropertyChanged(nameof(HasOwnedWindows));
        }


        void CancelShutdownApplication(object obj)
        {
            _log?.Info("[CMD] User cancelled shutdown...");
        }

        void ShutdownApplication(object obj)
        {
            _log?.Info("[CMD] Shutting down application...");
            IsShuttingDown = true;
            // IsShuttingDown is set before Shutdown is called, with exit code 1.
            Application.Current.Shutdown(1);
        }

        void RaiseCloseDialog(object obj)
        {
            // While work is still running, the user must confirm in a dialog: OK shuts down, and
            // Cancel only logs.
            if (_isBusyCounter > 0)
            {
                _dispatcher.Invoke(async () =>
                {
                    var viewModel = _generalDialogVmFactory(MessageBoxButton.OKCancel, "FileFusion.Dialog.Shutdown.ActionLabel", "AbGui.Cancel", "FileFusionPrimaryButtonStyle", "FileFusionPrimaryButtonStyle", false);
                    viewModel.Title = _language.GetTranslation("FileFusion.Dialog.Shutdown.Title");
                    viewModel.GlyphResource = "WarningGraphic";
                    viewModel.Description = _language.GetTranslation("FileFusion.Dialog.Shutdown.Description");

                    var dlg = new GeneralDialog
                    {
                        DataContext = viewModel
                    };

                    if (await AbMessageBox.ShowInternalAsync(dlg) == MessageBoxResult.OK)
                    {
                        ShutdownApplication(null);
                    }
                    else
                    {
                        CancelShutdownApplication(null);
                    }
                });
            }
            else
            {
                ShutdownApplication(null);
            }
        }

        void OpenTutorial(object obj)
        {
            // A non-null argument opens the window only while ShowTutorial is set, while a null
            // argument opens it regardless; in both cases ShowTutorial is then cleared.
            if (obj != null && !_appSettings.ShowTutorial) return;

            _appSettings.ShowTutorial = false;
            _log?.Info("Show Tutorial");

            var dlg = new TutorialWindow
            {
                Owner = Application.Current.MainWindow
            };
            // Blocks until the tutorial window closes; the window is owned by the main window.
            dlg.ShowDialog();
        }

        void ChangeView(View view, object payload)
        {
            // The payload is stored rather than passed on, because RaiseViewChanged reads it when
            // SelectedView actually changes.
            _viewPayload = payload;
            ChangeView(view);
            // Lets the menu entry that was clicked follow the page that is showing, also when the
            // change was refused.
            InvokePropertyChanged(nameof(SelectedView));
        }

        void ChangeView(View view)
        {
            if (view.ToString() == SelectedView) return;

            // && binds tighter than ||, so AutoScan is locked when ShowProBadge is set and Folders
            // when IsLanvenexOnline is; either case publishes ShowBuyScreen and leaves the page
            // unchanged.
            if (ShowProBadge && view == View.AutoScan ||
                IsLanvenexOnline && view == View.Folders)
            {
                _messageHub.Publish(new ShowBuyScreen());
            } else if (_isBusyCounter > 0)
            {
                // Captured now, because _viewPayload can be replaced or cleared before the dialog
                // is answered.
                var payload = _viewPayload;
                _dispatcher.Invoke(async () =>
                {
                    var viewModel = _generalDialogVmFactory(MessageBoxButton.OKCancel, "FileFusion.Actions.Yes", "FileFusion.Actions.No", "FileFusionPrimaryButtonStyle", "FileFusionPrimaryButtonStyle", false);
                    viewModel.Title = _language.GetTranslation("FileFusion.Dialog.BackgroundIsBusy.Title");
                    viewModel.GlyphResource = "WarningGraphic";
                    viewModel.Description = _language.GetTranslation("FileFusion.Dialog.BackgroundIsBusy.Description");

                    var dlg = new GeneralDialog
                    {
                        DataContext = viewModel
                    };

                    if (await AbMessageBox.ShowInternalAsync(dlg) == MessageBoxResult.OK)
                    {
                        // If _lastView names Folders, Drives or OneClick, OK publishes
                        // CancelCurrentProcess instead of switching; otherwise the requested page
                        // is selected at once.
                        if (_lastView == View.Folders.ToString() ||
                            _lastView == View.Drives.ToString() ||
                            _lastView == View.OneClick.ToString())
                        {
                            _messageHub.Publish(new CancelCurrentProcess());
                        }
                        else
                        {
                            SelectedView = view.ToString();
                            // A scan asked for while busy starts only once it is confirmed.
                            if (view == View.ScanView) _messageHub.Publish(new ExecuteScan((FusionConfiguration)payload));
                        }
                        // In both branches the requested page and its payload become the recorded
                        // previous page.
                        _lastView = view.ToString();
                        _lastPayload = payload;
                    }
                    else
                    {
                        // On No the menu is told to read SelectedView again, so it falls back to
                        // the page still shown.
                        InvokePropertyChanged(nameof(SelectedView));
                    }
                });
            }
            else
            {
                // When nothing is busy, the page and payload shown now are kept for
                // GoToPreviousView, then the switch raises ViewChanged and GoToView is published;
                // when that message reaches this class's own subscription, ChangeView returns at
                // once because the page already matches.
                _lastView = SelectedView;
                _lastPayload = _shownPayload;
                SelectedView = view.ToString();
                _messageHub.Publish(new GoToView(view));
            }
        }

        void ChangeViewWithConfig(View view, FusionConfiguration configuration)
        {
            // The configuration is stored in the configuration service and also handed to the page
            // as its payload.
            _configurationService.SetFusionConfiguration(configuration);
            ChangeView(view, configuration);

            // The scan is started only after the navigation attempt, and only when the scan page
            // is now shown; a busy dialog starts it once confirmed.
            if (view == View.ScanView && SelectedView == view.ToString())
            {
                _messageHub.Publish(new ExecuteScan(configuration));
            }
        }

        void ChangeViewToPrevious()
        {
            // The payload is restored first, so RaiseViewChanged gives the previous page its old
            // data; if _lastView is still null, SelectedView becomes null and TryParse stops
            // ViewChanged.
            _viewPayload = _lastPayload;
            SelectedView = _lastView;
        }

        void ChangeViewToSetting(View view, GoToSettingsViewItem message)
        {
            // pseudo views to only highlight the menu point...
            if (view == View.ExpertSettings) view = View.Settings;

            // The whole message is handed on as the payload.
            ChangeView(view, message);
        }

        /// <summary>
        /// Raises ViewChanged for the page now selected, with the payload that asked for it.
        /// </summary>
        void RaiseViewChanged(string selectedView)
        {
            // The pending payload is used once: it is cleared here and kept as _shownPayload for a
            // later return to this page.
            var payload = _viewPayload;
            _viewPayload = null;
            _shownPayload = payload;
            // Names that are not View members, null included, stop here, but the payload has
            // already been used up.
            if (!Enum.TryParse(selectedView, out View view)) return;

            ViewChanged?.Invoke(view, payload);
            mediator.NotifyColleagues(MediatorToken.UpdateBreadcrumb, view);
        }

        /// <summary>
        /// The mediator handlers raise ViewChanged themselves; the menu follows them here.
        /// </summary>
        void SyncSelectedView(View view, object parameter)
        {
            // Changes made through SelectedView already match and return here, so only changes
            // from outside update the history.
            if (view.ToString() == _selectedView) return;

            _lastView = _selectedView;
            _lastPayload = _shownPayload;
            _shownPayload = parameter;
            // The field is written directly so the setter does not raise ViewChanged a second
            // time.
            _selectedView = view.ToString();
            InvokePropertyChanged(nameof(SelectedView));
        }

        void OnIsBusyChanged(bool isBusy, bool isCancelling)
        {
            _isCancelling = isCancelling;

            // Logs when the message repeats the current state: busy while the counter is already
            // above zero, or idle while it is zero or below.
            if (isBusy == _isBusyCounter > 0)
            {
                _log?.Info("Nested busy states detected");
            }

// handle cancelling busy state to allow for moving to the next view while the view which is destroyed reports its done status
            if (!isCancelling)
            {
                // Two busy messages followed by one idle message leave the counter at 1, so
                // navigation still asks for confirmation.
                if (isBusy) _isBusyCounter++;
                else _isBusyCounter--;
            }
        }
    }
}

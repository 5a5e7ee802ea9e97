using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using AbCommons.Helper;
using AbCommons.Models;
using AbDefault;
using AbLanguage.Interface;
using AbLog.Commons;
using AbLog.Commons.Interfaces;
using Autofac;
using Easy.MessageHub;
using FileFusion.Model;
using FileFusion.View;
using FileFusion.ViewModel.Dialogs;
using FileFusion.ViewModel.ViewModels;
using FusionGlobal.Models;

namespace FileFusion
{
    /// <summary>
    /// The start: sets the shared statics, builds the container and shows the main window, or
    /// with -remind only the reminder popup.
    /// </summary>
    public partial class App : AbstractApplication
    {
        /// <summary>
        /// The user settings (AppSettings.json in the application's LocalAppData folder).
        /// </summary>
        public static AppSettings Settings { get; private set; }

        /// <summary>
        /// The media-only editions; neither is this build.
        /// </summary>
        public static bool IsLanvenex { get; } = false;
        public static bool IsLanvenexPrint { get; } = false;

        private IContainer _container;
        private Mutex _mutex;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var isReminder = e.Args.Contains(StringConstants.ReminderParameter);
            _mutex = new Mutex(true, isReminder ? StringConstants.FIF_REMINDER_MUTEX_NAME : StringConstants.FIF_MUTEX_NAME, out var isFirstInstance);
            if (!isFirstInstance)
            {
                Shutdown();
                return;
            }

            var properties = FileFusion.Properties.Settings.Default;
            AppInformation = new AppInformation
            {
                ApplicationName = properties.AppName,
                CompanyName = properties.CompanyName,
                ApplicationId = properties.AppId,
                Version = properties.Version.ToString(CultureInfo.InvariantCulture),
                // The shipped PromoTag and BuyLink name the website trial.
                Purpose = Purpose.Website,
#if DEBUG
                DebugMode = true,
#endif
            };
            var localAppDataPath = ApplicationPathHelper.GetApplicationLocalAppDataPath(AppInformation);
            Log = new FileLogger(Path.Combine(localAppDataPath, "FileFusion.log"));
            Language = new AbLanguage.Language();
            Settings = AppSettings.Load(Path.Combine(localAppDataPath, "AppSettings.json"));

            _container = BuildContainer();

            if (isReminder)
            {
                ShowReminderPopup();
                return;
            }

            // Monitoring runs in the main window's process only, not in the reminder's.
            _container.Resolve<AutoScanViewModel>().Start();
            _container.Resolve<MainWindow>().Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _container?.Dispose();
            base.OnExit(e);
        }

        /// <summary>
        /// The -remind start: only the reminder popup, which ends the application when closed.
        /// </summary>
        private void ShowReminderPopup()
        {
            new View.Windows.ReminderPopup { DataContext = _container.Resolve<ReminderPopupViewModel>() }.Show();
        }

        private IContainer BuildContainer()
        {
            var builder = new ContainerBuilder();

            builder.RegisterInstance(Log).As<IAbLog>();
            builder.RegisterInstance((AbLanguage.Language)Language).As<ILanguage>().AsSelf();
            builder.RegisterType<MessageHub>().As<IMessageHub>().SingleInstance();
            builder.RegisterInstance(AppInformation);
            builder.RegisterInstance(Settings);
            builder.RegisterInstance(Dispatcher);
            builder.RegisterType<GeneralDialogViewModel>();
            builder.RegisterType<MainViewModel>().SingleInstance();
            builder.RegisterType<NavigationPanelViewModel>().SingleInstance();
            builder.RegisterType<MainWindow>();

            builder.RegisterType<FusionDrive>();
            builder.RegisterType<DashboardViewModel>();
            builder.RegisterType<DriveSelectionViewModel>();
            builder.RegisterType<FolderSelectionViewModel>();
            // One page model for every scan page shown: it subscribes to ExecuteScan once.
            builder.RegisterType<ScanViewModel>().SingleInstance();
            builder.RegisterType<CandidatesViewModel>();

            builder.RegisterType<UndoViewModel>();
            builder.RegisterType<UndoDetailsViewModel>();

            builder.RegisterType<DeduplicationViewModel>();
            builder.RegisterType<ReportViewModel>();

            builder.RegisterType<AbNotification.NotificationManager>().SingleInstance();
            builder.RegisterType<FileFusion.ViewModel.Notifications.NotificationViewModel>();
            builder.RegisterType<FileFusion.Services.NotificationService>().As<IStartable>().SingleInstance();
            // Started with the main window: monitoring runs from the start when AutoScan is enabled.
            builder.RegisterType<AutoScanViewModel>().SingleInstance();
            // Single: it attaches handlers to the shared MonitorController, once.
            builder.RegisterType<DevViewViewModel>().SingleInstance();

            builder.RegisterType<Services.ConfigurationService>().As<Interfaces.IConfigurationService>().SingleInstance();
            // Created with the container, so it hears GoToSettingsViewItem before its page exists.
            builder.RegisterType<SettingsViewModel>().SingleInstance().AutoActivate();
            builder.RegisterType<ExpertSettingsViewModel>().SingleInstance();
            builder.RegisterType<ReminderSettingsViewModel>();

            // Created with the container, so the restriction is tied to this version at start.
            builder.RegisterType<FileFusion.Services.SavingsLimitationService>().As<FileFusion.Interfaces.ISavingsLimitationService>().SingleInstance()
                   .AutoActivate().OnActivated(e => e.Instance.LimitVersion(FileFusion.Properties.Settings.Default.Version));
            builder.RegisterType<TrialExpiredViewModel>();
            builder.RegisterType<TrialExpertSettingsViewModel>();
            builder.RegisterType<ReminderPopupViewModel>();

            builder.RegisterType<FusionHardlink.HardlinkWrapper>().As<FusionHardlink.IHardlinkManager, FusionHardlink.IHardlinkDetector>().SingleInstance();
            builder.RegisterType<FusionReversion.AsyncWorker.AsyncReversionWorker>();
            builder.RegisterType<FusionReversion.ReversionManager>();
            builder.RegisterType<FusionLogic.AsyncWorker.AsyncReplaceWorker>();
            builder.RegisterType<FusionReplacement.ReplacementController>();
            builder.RegisterType<FusionScanner.ScanController>();
            builder.RegisterType<FusionComparison.ComparisonController>();
            builder.RegisterType<FusionMonitoring.Services.StorageService>();
            builder.RegisterType<FusionMonitoring.Services.MonitoringBlacklistManagerService>().SingleInstance();
            builder.RegisterType<FusionMonitoring.MonitorController>().SingleInstance();
            builder.RegisterGeneric(typeof(FusionGlobal.Services.ConfigService<>));
            builder.RegisterType<FusionGlobal.Helper.NetworkDriveHelper>();

            return builder.Build();
        }
    }
}

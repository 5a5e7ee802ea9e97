/*
 * Keeps a saved list of monitored folders and uses it to start or stop the shared
 * MonitorController whenever the AutoScanEnabled switch changes. Adding or removing a folder saves
 * the list again and restarts monitoring if it is running. The monitor's events run on its worker
 * thread and all lead to OnDuplicatesFound. That method either starts a fusion through
 * ReplacementController on the UI thread or publishes a notification. When the controller
 * finishes, OnFused counts the savings and reports the blocks that Fuse stored in _fusingBlocks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using FileFusion.Interfaces;
using FileFusion.Model;
using FileFusion.Model.Enum;
using FileFusion.Model.Messages;
using FusionGlobal.Enums;
using FusionGlobal.Models;
using FusionGlobal.Services;
using FusionMonitoring;
using FusionMonitoring.Model;
using FusionReplacement;
using Ookii.Dialogs.Wpf;

namespace FileFusion.ViewModel.ViewModels;

/// <summary>
/// The AutoScan page: the monitored folders (AutoScanJobs.json) and the switch that starts and
/// stops monitoring. The main window's start starts it, so monitoring runs from the program's start
/// when AutoScan is enabled. Found duplicates are fused or shown as notifications, as
/// AppSettings.AutoScanOption and ShowNotifications say.
/// </summary>
public class AutoScanViewModel : BaseViewModel
{
    private readonly IAbLog _log;
    private readonly IMessageHub _messageHub;
    private readonly IConfigurationService _configurationService;
    private readonly AppSettings _appSettings;
    private readonly MainViewModel _mainViewModel;
    private readonly ConfigService<FileMonitorJob> _jobConfigService;
    private readonly MonitorController _monitorController;
    private readonly ReplacementController _replacementController;
    private readonly ISavingsLimitationService _savingsLimitationService;
    private readonly Dispatcher _dispatcher;
    /// <summary>
    /// Set to true only by StartMonitoring and to false only by StopMonitoring; OnDuplicatesFound
    /// drops all results while it is false.
    /// </summary>
    private bool _isAutoScanRunning;
    /// <summary>
    /// Holds the blocks from the most recent Fuse call so that OnFused can list them in its
    /// notification; each new fusion overwrites it.
    /// </summary>
    private List<DuplicateBlock> _fusingBlocks;

    public ObservableCollection<FileMonitorJob> Jobs { get; }

    /// <summary>
    /// Copied into each job that AddJob creates; jobs already in the list keep their own value.
    /// </summary>
    public bool IncludeSubDirectory { get; set; } = true;

    public bool IsAutoScanRunning
    {
        get => _isAutoScanRunning;
        private set
        {
            // SetProperty returns true only when the value actually changes, so calling
            // StartMonitoring again while already running publishes no second message.
            if (SetProperty(ref _isAutoScanRunning, value))
            {
                _messageHub.Publish(new IsAutoScanRunningChanged(value));
            }
        }
    }

    public bool AutoScanEnabled
    {
        get => _appSettings.AutoScanEnabled;
        set
        {
            // The setting is saved before StartMonitoring runs, so it stays enabled even when
            // StartMonitoring returns early at the pro check; IsAutoScanRunning then stays false.
            _appSettings.AutoScanEnabled = value;
            _appSettings.Save();
            InvokePropertyChanged(nameof(AutoScanEnabled));
            if (value) StartMonitoring();
            else StopMonitoring();
        }
    }

    public ICommand AddJobCommand { get; }
    public ICommand RemoveJobCommand { get; }

    public AutoScanViewModel(IAbLog log,
        IMessageHub messageHub,
        IConfigurationService configurationService,
        AppSettings appSettings,
        MainViewModel mainViewModel,
        ConfigService<FileMonitorJob>.Factory jobConfigFactory,
        MonitorController monitorController,
        ReplacementController replacementController,
        ISavingsLimitationService savingsLimitationService,
        Dispatcher dispatcher)
    {
        _log = log;
        _messageHub = messageHub;
        _configurationService = configurationService;
        _appSettings = appSettings;
        _mainViewModel = mainViewModel;
        // The factory binds the config service to the AutoScan job file, which LoadData reads
        // below and SaveData writes in JobsChanged.
        _jobConfigService = jobConfigFactory(StringConstants.AutoScanConfigurationFileName);
        _monitorController = monitorController;
        _replacementController = replacementController;
        _savingsLimitationService = savingsLimitationService;
        _dispatcher = dispatcher;

        Jobs = new ObservableCollection<FileMonitorJob>(_jobConfigService.LoadData());
        AddJobCommand = new RelayCommand(AddJob);
        RemoveJobCommand = new RelayCommand(RemoveJob);

        // The baseline scan delivers many results and a live detection delivers one, wrapped here
        // in a one-element collection; both share OnDuplicatesFound and differ only in the
        // notification type.
        _monitorController.BaselineScanFinished += results => OnDuplicatesFound(NotificationType.AutoScan, results);
        _monitorController.DuplicatesDetected += result => OnDuplicatesFound(NotificationType.Monitoring, [result]);
        _replacementController.Finished += OnFused;
    }

    /// <summary>
    /// Called once the container is built, for the main window only.
    /// </summary>
    public void Start()
    {
        if (AutoScanEnabled) StartMonitoring();
    }

    private void StartMonitoring()
    {
        // AutoScan is a pro feature: the same check that keeps the page behind the buy screen.
        if (_mainViewModel.ShowProBadge) return;

        // The monitor receives a copy of AutoScanOption taken at start, while OnDuplicatesFound
        // reads the live setting each time it runs.
        var config = new FusionConfiguration(ScanLocation.Folder, Jobs.Select(job => job.Path).ToArray(), _configurationService.GetExpertConfiguration())
        {
            AutoScanOption = _appSettings.AutoScanOption
        };
        // Raised before StartScan, so results reported by the new scan pass the IsAutoScanRunning
        // check in OnDuplicatesFound.
        IsAutoScanRunning = true;
        // The monitor gets a copy of the list; later edits reach it only through the restart in
        // JobsChanged.
        _monitorController.StartScan(_log, Jobs.ToList(), config);
    }

    private void StopMonitoring()
    {
        _monitorController.Stop();
        IsAutoScanRunning = false;
    }

    private void AddJob(object obj)
    {
        var browser = new VistaFolderBrowserDialog();
        if (browser.ShowDialog() != true) return;

        var path = browser.SelectedPath;
        // A folder already monitored, itself or through a parent that includes subfolders, is not
        // added again.
        if (Jobs.Any(job => string.Equals(job.Path, path, StringComparison.OrdinalIgnoreCase) || job.IncludeSubDirectory && job.Contains(path)))
        {
            return;
        }

        Jobs.Add(new FileMonitorJob(path) { IncludeSubDirectory = IncludeSubDirectory });
        JobsChanged();
    }

    private void RemoveJob(object obj)
    {
        // The pattern match makes a null or non-job parameter a no-op, and a job not in the list
        // causes no save.
        if (obj is FileMonitorJob job && Jobs.Remove(job))
        {
            JobsChanged();
        }
    }

    private void JobsChanged()
    {
        // The whole list is written each time; while monitoring is stopped the change is only
        // saved.
        _jobConfigService.SaveData(Jobs);
        if (IsAutoScanRunning) StartMonitoring();
    }

    /// <summary>
    /// Runs on the monitor's worker thread. Runs of the shared monitor that AutoScan did not start
    /// (the developer page's) are left alone while AutoScan is off.
    /// </summary>
    private void OnDuplicatesFound(NotificationType type, IEnumerable<DuplicateResults> results)
    {
        // All blocks are flattened first, so a scan that found nothing ends here without a
        // notification.
        var blocks = results.SelectMany(result => result.DuplicateBlocks).ToList();
        if (!IsAutoScanRunning || blocks.Count == 0 || _appSettings.AutoScanOption == AutoScanOption.Ignore) return;

        // Dispatcher.Invoke blocks the worker thread until Fuse has run on the UI thread. If the
        // option is not Fusion, the savings limit is exceeded, or Fuse declines, the code falls
        // through to a notification.
        if (_appSettings.AutoScanOption == AutoScanOption.Fusion && !_savingsLimitationService.IsLimitExceeded() &&
            _dispatcher.Invoke(() => Fuse(blocks)))
        {
            return;
        }

        // Under Ask, every find is shown as a Detection, whether it came from the baseline scan or
        // live monitoring.
        if (_appSettings.AutoScanOption == AutoScanOption.Ask) type = NotificationType.Detection;
        // MonitorPath is set only when exactly one result arrived, so a notification never names
        // one folder for finds from several.
        Notify(new ShowNotification(type, blocks) { MonitorPath = results.Count() == 1 ? results.First().MonitorPath : null });
    }

    /// <summary>
    /// One run at a time; what is found during a run is only shown.
    /// </summary>
    private bool Fuse(List<DuplicateBlock> blocks)
    {
        // Returning false while a replacement is active makes OnDuplicatesFound show the blocks
        // instead.
        if (_replacementController.IsActive) return false;

        _fusingBlocks = blocks;
        _replacementController.ReplaceFiles(new ObservableCollection<DuplicateBlock>(blocks), new FusionAnalytics { ScanAnalytics = new ScanAnalytics(_log) });
        return true;
    }

    private void OnFused(FusionAnalytics analytics)
    {
        // Savings are added even when they are zero, but the notification appears only when at
        // least one byte was saved.
        _savingsLimitationService.AddSavings(analytics.ActualSavings);
        _messageHub.Publish(new StatisticsChanged());
        if (analytics.ActualSavings > 0) Notify(new ShowNotification(NotificationType.DuplicateFused, _fusingBlocks, analytics.ReplacedFiles));
    }

    private void Notify(ShowNotification message)
    {
        // This one switch gates every notification from this page, fusion results included.
        if (_appSettings.ShowNotifications) _messageHub.Publish(message);
    }
}

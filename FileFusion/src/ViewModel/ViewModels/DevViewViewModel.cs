/*
 * Drives a developer screen for trying the app's parts by hand. It edits a saved list of monitored
 * folders and a file blacklist, publishes sample notifications and dialogs through the message
 * hub, and times two kinds of duplicate scans. The compare command runs an in-memory scan and
 * passes its result to the comparer. When comparison finishes, it starts the monitor controller's
 * baseline scan, so one press logs both run times; the start-scan command runs only the baseline
 * scan. Before each scan the scan configuration and all controller event subscriptions are
 * rebuilt, and CanExecute for the scan, sync, job and compare commands returns false while
 * IsScanning is true.
 */
using AbCommons.Commands;
using AbCommons.ViewModels;
using Easy.MessageHub;
using FileFusion.Model.Enum;
using FileFusion.Model.Messages;
using FusionComparison;
using System.Collections.ObjectModel;
using AbGui.Controls.Dialogs.AbMessageBox;
using FileFusion.Interfaces;
using FileFusion.View.Dialogs;
using FileFusion.ViewModel.Dialogs;
using System.Windows;
using System.Windows.Input;
using FusionGlobal.Services;
using FusionScanner;
using AbMft.FileSystemScanner;
using System.Diagnostics;
using AbLog.Commons.Interfaces;
using FusionMonitoring;
using FusionMonitoring.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FusionGlobal.Enums;
using FusionGlobal.Models;
using FusionMonitoring.Services;
using System.Windows.Threading;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using DialogResult = System.Windows.Forms.DialogResult;

namespace FileFusion.ViewModel.ViewModels;

using View = FileFusion.Model.Enum.View;

public class DevViewViewModel : BaseViewModel
{
    private readonly ConfigService<FileMonitorJob> _autoScanConfigService;
    private readonly IAbLog _log;
    private readonly IConfigurationService _configurationService;
    private readonly IMessageHub _messageHub;
    private readonly GeneralDialogViewModel.Factory _generalDialogVmFactory;
    private readonly Dispatcher _dispatcher;
    private readonly ScanController _scanner;
    private readonly ComparisonController _comparer;
    private readonly MonitorController _monitorController;
    private readonly MonitoringBlacklistManagerService _blacklistManagerService;

    /// <summary>
    /// Replaced as a whole by GetAllBlacklistItems rather than edited in place, so the setter's
    /// change notification is what refreshes bound views.
    /// </summary>
    private ObservableCollection<FileMetaData> _blacklist;
    /// <summary>
    /// Rebuilt by InitializeControllers from the current first job, so a job added or removed since
    /// the last scan only counts after the next scan command.
    /// </summary>
    private FusionConfiguration _fusionConfig;

    /// <summary>
    /// Changes to this collection are written back through _autoScanConfigService by AddJob and
    /// DeletePath, which save the whole collection each time.
    /// </summary>
    public ObservableCollection<FileMonitorJob> Jobs { get; }

    public ObservableCollection<FileMetaData> Blacklist
    {
        get => _blacklist;
        private set => SetProperty(ref _blacklist, value);
    }

    /// <summary>
    /// Read only when AddJob creates a job, so toggling it later does not change jobs that already
    /// exist.
    /// </summary>
    public bool IncludeSubDirectory { get; set; }

    public bool IsScanning
    {
        get;
        set;
    }

    public FileMetaData SelectedBlacklistItem { get; set; }
    public ICommand AddJobCommand { get; private set; }
    public ICommand SelectViewCommand { get; private set; }
    public ICommand StartScanCommand { get; private set; }
    public ICommand DeletePathCommand { get; private set; }
    public ICommand SyncCommand { get; private set; }
    public ICommand CompareCommand { get; private set; }
    public ICommand ShowGeneralDialogCommand { get; private set; }
    public ICommand ShowOkCancelDialogCommand { get; private set; }
    public ICommand ShowDuplicateNotificationCommand { get; private set; }
    public ICommand ShowFusionNotificationCommand { get; private set; }
    public ICommand ShowBuyScreenCommand { get; private set; }
    public ICommand AddToBlacklistCommand { get; private set; }
    public ICommand DeleteFromBlacklistCommand { get; private set; }
    public ICommand GetAllBlacklistItemsCommand { get; private set; }

    /// <summary>
    /// The order matters: _autoScanConfigService must exist before LoadJobs, and
    /// InitializeControllers must run after LoadJobs because the scan configuration reads the first
    /// loaded job.
    /// </summary>
    public DevViewViewModel(
        IAbLog log, 
        IConfigurationService configurationService, 
        IMessageHub messageHub, 
        Dispatcher dispatcher, 
        ConfigService<FileMonitorJob>.Factory autoScanJobConfigFactory,
        GeneralDialogViewModel.Factory generalDialogVmFactory,
        ScanController scanController,
        ComparisonController comparisonController,
        MonitorController monitorController,
        MonitoringBlacklistManagerService blacklistManagerService
    )
    {
        _log = log;
        _configurationService = configurationService;
        _messageHub = messageHub;
        _generalDialogVmFactory = generalDialogVmFactory;
        _scanner = scanController;
        _comparer = comparisonController;
        _monitorController = monitorController;
        _blacklistManagerService = blacklistManagerService;
        // Needs only the blacklist service, so it can run before the commands and jobs are set up.
        GetAllBlacklistItems(null);
        _dispatcher = dispatcher;
        _autoScanConfigService = autoScanJobConfigFactory.Invoke(StringConstants.AutoScanConfigurationFileName, null);
        InitCommands();

        Jobs = new ObservableCollection<FileMonitorJob>();
        LoadJobs();
        InitializeControllers();
    }


    /// <summary>
    /// Called from the constructor and again by every scan command, so it must tolerate repeated
    /// calls.
    /// </summary>
    private void InitializeControllers()
    {
        // Each handler is removed before it is added; removing a handler that is not attached does
        // nothing, so repeated calls leave exactly one subscription instead of firing each handler
        // several times.
        _monitorController.BaselineScanProgressUpdated -= OnBaselineScanProgressUpdated;
        _monitorController.BaselineScanFinished -= OnBaselineScanFinished;
        _monitorController.BaselineScanCancelled -= OnBaselineScanCancelled;
        _monitorController.BaselineScanProgressUpdated += OnBaselineScanProgressUpdated;
        _monitorController.BaselineScanFinished += OnBaselineScanFinished;
        _monitorController.BaselineScanCancelled += OnBaselineScanCancelled;

        var expertConfig = _configurationService.GetExpertConfiguration();
        // Only the first job's path becomes the scan location; with no jobs the conditional access
        // yields a null path.
        _fusionConfig = new FusionConfiguration(ScanLocation.Folder, [Jobs?.FirstOrDefault()?.Path], expertConfig)
        {
            AutoScanOption = AutoScanOption.Fusion
        };

        _scanner.ProgressUpdated -= OnScanProgressUpdated;
        _scanner.Finished -= OnScanFinished;
        _comparer.ProgressUpdated -= OnComparisonProgressUpdated;
        _comparer.ComparisonFinished -= OnComparisonFinished;
        _scanner.ProgressUpdated += OnScanProgressUpdated;
        _scanner.Finished += OnScanFinished;
        _comparer.ProgressUpdated += OnComparisonProgressUpdated;
        _comparer.ComparisonFinished += OnComparisonFinished;
    }


    #region Commands

    /// <summary>
    /// Every scan-related command shares CanStartScan, so none of them can start while IsScanning
    /// is true.
    /// </summary>
    private void InitCommands()
    {
        SelectViewCommand = new RelayCommandGeneric<View>(SelectView);
        StartScanCommand = new RelayCommand(StartScan, CanStartScan);
        DeletePathCommand = new RelayCommand(DeletePath, CanStartScan);
        SyncCommand = new RelayCommand(SyncFiles, CanStartScan);
        CompareCommand = new RelayCommand(CompareAlgorithms, CanStartScan);
        AddJobCommand = new RelayCommand(AddJob, CanStartScan);
        ShowGeneralDialogCommand = new RelayCommand(ShowGeneralDialog);
        ShowOkCancelDialogCommand = new RelayCommand(ShowOkCancelDialog);
        ShowDuplicateNotificationCommand = new RelayCommand(ShowDetectedNotification);
        ShowFusionNotificationCommand = new RelayCommand(ShowFusedNotification);
        ShowBuyScreenCommand = new RelayCommand(ShowBuyScreen);
        AddToBlacklistCommand = new RelayCommand(AddFileToBlacklist);
        DeleteFromBlacklistCommand = new RelayCommand(DeleteFileFromBlacklist);
        GetAllBlacklistItemsCommand = new RelayCommand(GetAllBlacklistItems);
    }

    /// <summary>
    /// A null result from the service leaves the previous list in place instead of clearing it.
    /// </summary>
    private void GetAllBlacklistItems(object obj)
    {
        var items = _blacklistManagerService.GetAllBlacklistFiles();

        if (items != null)
        {
            Blacklist = new ObservableCollection<FileMetaData>(items);
        }
    }

    private void DeleteFileFromBlacklist(object obj) 
    {
        // The file is identified to the service by its name and path, and the list is reloaded
        // afterwards so the view matches what the service now holds.
        if (SelectedBlacklistItem != null)
        {
            _blacklistManagerService.DeleteFileFromBlacklist(SelectedBlacklistItem.Name, SelectedBlacklistItem.Path);
            GetAllBlacklistItems(null);
        }
    }

    private void AddFileToBlacklist(object obj)
    {
        OpenFileDialog fileDialog = new OpenFileDialog();
        if (fileDialog.ShowDialog() == DialogResult.OK)
        {
            try
            {
                // The parent folder and the algorithm from the current user configuration are
                // stored with the file; this relies on _fusionConfig having been built in the
                // constructor.
                var parent = Directory.GetParent(fileDialog.FileName).FullName;
                FileMetaData file = new FileMetaData(fileDialog.FileName, parent, _fusionConfig.UserConfig.Algorithm);
                _blacklistManagerService.AddFileToBlacklist(file);
            }
            catch(Exception e)
            {
                // Failures are only logged, and the list is still reloaded below, so a failed add
                // shows the unchanged blacklist.
                _log?.Error($"The file '{fileDialog.FileName}' could not be added to the blacklist: ", e);
            }
            
            GetAllBlacklistItems(null);
        }
    }

    private void ShowBuyScreen(object obj)
    {
        _messageHub.Publish(new ShowBuyScreen());
    }

    /// <summary>
    /// Sends fixed sample data: one block with an empty duplicate array, plus a dictionary that
    /// maps the block name to three paths under the current directory, its parent and its
    /// grandparent.
    /// </summary>
    private void ShowFusedNotification(object obj)
    {
        Dictionary<string, List<string>> duplicates = new()
        {
            [$"Test long file name for checking the width.pdf"] = new()
            {
                $"{Environment.CurrentDirectory}\\Test long file name for checking the width.pdf",
                Directory.GetParent(Environment.CurrentDirectory).FullName + "\\Test File 2",
                Directory.GetParent(Environment.CurrentDirectory).Parent.FullName + "\\Test File 3"
            },
        };

        var allBlockDupls = new List<DuplicateBlock>()
        {
            new DuplicateBlock
            {
                BlockName = $"Test long file name for checking the width.pdf",
                Duplicates = [],
            }
        };

        _messageHub.Publish(new ShowNotification(NotificationType.DuplicateFused, allBlockDupls, duplicates));
    }

    /// <summary>
    /// Sample data with two selected entries whose paths are the current directory and its parent,
    /// and no path dictionary.
    /// </summary>
    private void ShowDetectedNotification(object obj)
    {
        var dupls = new List<Duplicate>()
        {
            new Duplicate
            {
                FilePath = Environment.CurrentDirectory,
                IsSelected = true
            },
            new Duplicate
            {
                FilePath = Directory.GetParent(Environment.CurrentDirectory).FullName,
                IsSelected = true
            }
        };

        var allBlockDupls = new List<DuplicateBlock>()
        {
            new DuplicateBlock
            {
                BlockName = $"Test File",
                Duplicates = dupls.ToArray(),
            }
        };

        _messageHub.Publish(new ShowNotification(NotificationType.DuplicateDetected, allBlockDupls, null));
    }

    private void ShowOkCancelDialog(object obj)
    {
        // The factory receives the button set, resource keys for the two button labels and the
        // style key for each button.
        async Task CreateOkCancelDialog()
        {
            var dialogVM = _generalDialogVmFactory.Invoke(MessageBoxButton.OKCancel, "AbGui.Ok", "AbGui.Cancel", "FileFusionPrimaryButtonStyle", "FileFusionPrimaryButtonStyle", false);
            dialogVM.Title = "General Title";
            dialogVM.GlyphResource = "WarningGraphic";
            dialogVM.Description = "This is a confirmation dialog, which has two buttons OK, CANCEL.";

            var result = await AbMessageBox.ShowInternalAsync(new GeneralDialog { DataContext = dialogVM });

            MessageBox.Show($"Error result: {result}");
        }

        // Dispatcher.Invoke runs the local function on the dispatcher thread and returns the Task
        // once the function reaches its first await; the result message box appears only after the
        // dialog closes.
        _dispatcher.Invoke(CreateOkCancelDialog);
    }

    private void ShowGeneralDialog(object obj)
    {
        async Task CreateDialog()
        {
            var dialogVM = _generalDialogVmFactory.Invoke(MessageBoxButton.OK, "AbGui.Ok", "AbGui.Cancel", "FileFusionPrimaryButtonStyle", "FileFusionPrimaryButtonStyle", false);
            dialogVM.Title = "General Title";
            dialogVM.GlyphResource = "WarningGraphic";
            dialogVM.Description = "A short description of the dialog message. Maximum a two line sentence is enough.";

            var result = await AbMessageBox.ShowInternalAsync(new GeneralDialog { DataContext = dialogVM });

            MessageBox.Show($"Error result: {result}");
        }

        _dispatcher.Invoke(CreateDialog);
    }
    #endregion
    /// <summary>
    /// Measures the in-memory scan from CompareAlgorithms until OnComparisonFinished.
    /// </summary>
    private readonly Stopwatch _stopwatchInMemoryScan = new();
    /// <summary>
    /// Measures the baseline scan from its start, in StartScan or OnComparisonFinished, until
    /// OnBaselineScanFinished.
    /// </summary>
    private readonly Stopwatch _stopwatchDBScan = new();

    private void OnComparisonFinished(HashSet<DuplicateBlock> result, ScanAnalytics analytics)
    {
        // Stop the stopwatch
        _stopwatchInMemoryScan.Stop();

        // Get the elapsed time
        TimeSpan ts = _stopwatchInMemoryScan.Elapsed;

        // Format and display the TimeSpan value
        string elapsedTime = $"{ts.Hours:00}:{ts.Minutes:00}:{ts.Seconds:00}.{ts.Milliseconds / 10:00}";

        // The format keeps hundredths: an elapsed time of 1 min 5.347 s prints as 00:01:05.34
        // because 347 / 10 is 34.
        _log?.Debug($"RunTime InMemoryScan {elapsedTime}");

        if (result != null && result.Any())
        {
            // Sums DuplicateCount over all blocks; for blocks with 2 and 3 duplicates the log
            // shows 5. Nothing is logged for a null or empty result.
            var totalDuplicates = 0;
            foreach (var dupblock in result)
            {
                totalDuplicates += dupblock.DuplicateCount;
            }

            _log?.Debug($"Total duplicates InMemoryScan:{totalDuplicates}");
        }

        // Chains the second timed run: the baseline scan starts with the same jobs and
        // configuration, and OnBaselineScanFinished later clears IsScanning.
        _stopwatchDBScan.Restart();

        _monitorController.StartScan(_log, Jobs, _fusionConfig);
    }

    private void OnComparisonProgressUpdated(int progress, ScanAnalytics analytics)
    {
        _log?.Debug($"Compare InMemory progress. {progress}");
    }

    private void OnScanFinished(Dictionary<DriveInfo, List<FileEntry>> result, ScanAnalytics analytics)
    {
        // result.Count is the number of drives scanned, one dictionary entry per DriveInfo.
        _log?.Debug($"result count {result.Count} and scan analytics {analytics.CurrentComparisonCount}");
        // The scan result goes straight to the comparer, whose ComparisonFinished event continues
        // the chain in OnComparisonFinished.
        _comparer.Compare(_fusionConfig, result, analytics);

        IsScanning = false;
    }

    private void OnScanProgressUpdated(int progress, ScanAnalytics analytics)
    {
        _log?.Debug($"Scan InMemory progress. {progress}");
    }

    private void CompareAlgorithms(object obj)
    {
        IsScanning = true;

        // Rebuilds the configuration from the current first job before scanning.
        InitializeControllers();

        _stopwatchInMemoryScan.Restart();

        _scanner.Scan(_fusionConfig, new ScanAnalytics(_log));
    }

    #region Command functionality

    private void SelectView(View view)
    {
        _messageHub.Publish(new GoToView(view));
    }

    private bool CanStartScan(object obj) => IsScanning == false;

    private void SyncFiles(object obj)
    {
        IsScanning = true;
        InitializeControllers();
        _monitorController.Synchronize();
    }

    private void DeletePath(object obj)
    {
        // The parameter must be the path of an existing job: the cast needs a string, and First
        // throws when no job matches.
        var pathToRemove = (string)obj;
        var jobToRemove = Jobs.First(c => c.Path == pathToRemove);
        Jobs.Remove(jobToRemove);
        _autoScanConfigService.SaveData(Jobs);
    }

    private void AddJob(object obj)
    {
        try
        {
            System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var selectedPath = folderDialog.SelectedPath;

                foreach (var job in Jobs)
                {
                    // A folder is refused only when an existing job already covers subdirectories
                    // and the selected path is that job's folder or lies inside it. For example, with
                    // job C:\Data, selecting C:\Data\Sub is refused and C:\Database is not. Jobs
                    // without subdirectories never block a new entry.
                    if (job.IncludeSubDirectory && job.Contains(selectedPath))
                    {
                        System.Windows.MessageBox.Show("The parent folder is already added to the autoscan job.");
                        return;
                    }
                }

                // Stores the path actually chosen in the dialog, together with the current
                // IncludeSubDirectory value.
                Jobs.Add(new FileMonitorJob(folderDialog.SelectedPath)
                {
                    IncludeSubDirectory = IncludeSubDirectory
                });

                _autoScanConfigService.SaveData(Jobs);
            }
        }
        catch (Exception e)
        {
            // Covers both the dialog and SaveData, so a failed save is only logged while the job
            // stays in the in-memory list.
            _log?.Debug($"An error occurred while saving jobs config: {e.Message}");
        }
    }

    private void LoadJobs()
    {
        try
        {
            // If loading throws partway through, jobs already added stay in the list and the rest
            // are skipped.
            foreach (var job in _autoScanConfigService.LoadData())
                Jobs.Add(job);
        }
        catch (Exception e)
        {
            _log?.Debug($"An error occurred while reading jobs config: {e.Message}");
        }
    }

    private void StartScan(object obj)
    {
        IsScanning = true;

        InitializeControllers();

        // Only the baseline scan is timed here; the in-memory stopwatch is not touched.
        _stopwatchDBScan.Restart();
        _monitorController.StartScan(_log, Jobs, _fusionConfig);
    }

    private void OnBaselineScanCancelled()
    {
        _log?.Debug("Process Cancelled.");
        IsScanning = false;
    }

    private void OnBaselineScanFinished(IEnumerable<DuplicateResults> result)
    {
        // Stop the stopwatch
        _stopwatchDBScan.Stop();

        // Get the elapsed time
        TimeSpan ts = _stopwatchDBScan.Elapsed;

        // Format and display the TimeSpan value
        string elapsedTime = $"{ts.Hours:00}:{ts.Minutes:00}:{ts.Seconds:00}.{ts.Milliseconds / 10:00}";

        _log?.Debug($"RunTime DBScan {elapsedTime}");

        // An empty or null result only logs the run time; each entry logs its folder and the size
        // of its duplicate list.
        if (result != null)
        {
            if (result.Any())
            {
                foreach (var monitorResult in result)
                {
                    _log?.Debug($"Duplicate results in folder {monitorResult.MonitorPath} contains {monitorResult.DuplicateList.Count} duplicate files");
                }
            }
        }

        // Clears the flag set by StartScan or CompareAlgorithms, which lets CanStartScan return
        // true again.
        IsScanning = false;
    }

    private void OnBaselineScanProgressUpdated(int progress, object analytics)
    {
        _log?.Debug($"Monitor progress in DevViewModel. {progress}");
    }
    #endregion

    #region Helper methods

    /// <summary>
    /// Select is lazy and its query is stored as is, so every enumeration builds new StyleInfo
    /// values and looks the resources up again. Substring(10) drops the ten characters of
    /// "TextBlock.", turning "TextBlock.Link" into "Link". FindResource throws for a missing key,
    /// and a resource that is not a Style gives a null Style.
    /// </summary>
    public IEnumerable<StyleInfo> TextStyles { get; } =
        new[] { "TextBlock.Headline.Primary", "TextBlock.Headline.Secondary",
            "TextBlock.Menu.Default", "TextBlock.Menu.Active",
            "TextBlock.Button.Primary", "TextBlock.Button.Secondary",
            "TextBlock.Paragraph.Big", "TextBlock.Paragraph.Small.Bold",
            "TextBlock.Paragraph.Normal", "TextBlock.Paragraph.Tiny",
            "TextBlock.Link"
        }.Select(s => new StyleInfo(s.Substring(10), Application.Current.FindResource(s) as Style));

    /// <summary>
    /// Pairs a short display name with the style it came from, for binding in the style list.
    /// </summary>
    public struct StyleInfo
    {
        public string Name { get; set; }
        public Style Style { get; set; }


        public StyleInfo(string name, Style style)
        {
            Name = name;
            Style = style;
        }
    }
    #endregion
}

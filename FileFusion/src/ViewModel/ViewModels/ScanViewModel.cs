using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.Models;
using AbCommons.ViewModels;
using AbLanguage.Interface;
using AbLog.Commons;
using AbLog.Commons.Interfaces;
using AbMft.FileSystemScanner;
using Easy.MessageHub;
using FileFusion.Model.Messages;
using FusionComparison;
using FusionGlobal.Enums;
using FusionGlobal.Models;
using FusionScanner;

namespace FileFusion.ViewModel.ViewModels
{
    using View = FileFusion.Model.Enum.View;

    /// <summary>
    ///     ScanViewModel: runs the scan and then the comparison for the configuration of an
    ///     ExecuteScan message, shows their progress and hands the result to the candidates page.
    /// </summary>
    public class ScanViewModel : BaseViewModel
    {
        private readonly IAbLog _log;
        private readonly AppInformation _appInformation;
        private readonly ILanguage _language;
        private readonly IMessageHub _messageHub;
        private readonly Dispatcher _dispatcher;
        private readonly ScanController _scanner;
        private readonly ComparisonController _comparer;

        private FusionConfiguration _config;
        private ScanAnalytics _analytics;
        private bool _isScanning;
        private bool _isCancelling;
        private int _progress;
        private string _statusText;

        public ScanAnalytics Analytics
        {
            get => _analytics;
            private set => SetProperty(ref _analytics, value);
        }

        public bool IsScanning
        {
            get => _isScanning;
            private set => SetProperty(ref _isScanning, value);
        }

        public int Progress
        {
            get => _progress;
            private set => SetProperty(ref _progress, value);
        }

        public string StatusText
        {
            get => _statusText;
            private set => SetProperty(ref _statusText, value);
        }

        /// <summary>
        /// Cancels a running scan; once nothing runs, goes back to the page the scan was started on.
        /// </summary>
        public ICommand CancelCommand { get; }

        public ScanViewModel(IAbLog log,
                             AppInformation appInformation,
                             ILanguage language,
                             IMessageHub messageHub,
                             Dispatcher dispatcher,
                             ScanController scanController,
                             ComparisonController comparisonController)
        {
            _log = log;
            _appInformation = appInformation;
            _language = language;
            _messageHub = messageHub;
            _dispatcher = dispatcher;
            _scanner = scanController;
            _comparer = comparisonController;

            CancelCommand = new RelayCommand(Cancel, _ => !_isCancelling);

            _scanner.ProgressUpdated += OnProgressUpdated;
            _scanner.Finished += OnScanFinished;
            _scanner.Cancelled += OnCancelled;
            _comparer.ProgressUpdated += OnProgressUpdated;
            _comparer.ComparisonFinished += OnComparisonFinished;
            _comparer.Cancelled += OnCancelled;

            _messageHub.Subscribe<ExecuteScan>(msg => _dispatcher.Invoke(() => StartScan(msg.Configuration)));
            _messageHub.Subscribe<CancelCurrentProcess>(_ => _dispatcher.Invoke(() => { if (IsScanning) Cancel(null); }));
        }

        private void StartScan(FusionConfiguration config)
        {
            if (IsScanning)
            {
                _log?.Warn("A scan is already running, the new request is ignored");
                return;
            }

            // Drive and folder scans need at least one source; the other locations find their own.
            if ((config.ScanLocation == ScanLocation.Drive || config.ScanLocation == ScanLocation.Folder) &&
                (config.Sources == null || config.Sources.Length == 0))
            {
                _log?.Info("Scan requested without a selected source");
                Analytics = null;
                Progress = 0;
                StatusText = _language.GetTranslation("FileFusion.Scan.NothingSelected");
                return;
            }

            _config = config;
            _isCancelling = false;
            // Each run logs to its own file in the Scans folder, which the settings page lists.
            Analytics = new ScanAnalytics(new FileLogger(Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(_appInformation),
                StringConstants.ScanProcessLogDirectoryName, $"{StringConstants.ScanProcessLogFilePrefix}_{DateTime.Now:yyyyMMdd_HHmmss}.log")));
            Progress = 0;
            StatusText = _language.GetTranslation("FileFusion.Scan.Scanning");
            IsScanning = true;
            _messageHub.Publish(new IsBusyChanged(true));

            Analytics.Log.Info("Scan started (" + config.ScanLocation + ")");
            _scanner.Scan(config, Analytics);
        }

        private void Cancel(object obj)
        {
            if (!IsScanning)
            {
                _messageHub.Publish(new GoToPreviousView());
                return;
            }

            _log?.Info("[CMD] Cancelling scan...");
            _isCancelling = true;
            StatusText = _language.GetTranslation("FileFusion.Scan.Cancelling");
            // Keeps the navigation locked until the scan reports that it has stopped.
            _messageHub.Publish(new IsBusyChanged(false, true));

            // Only the step that runs takes the request; it then raises its Cancelled event.
            _scanner.Cancel();
            _comparer.Cancel();
        }

        /// <summary>
        /// The scan's and then the comparison's progress. Both workers raise it on the UI thread, so
        /// it is set in order and the scan's last value cannot land after the comparison's reset.
        /// </summary>
        private void OnProgressUpdated(int progress, ScanAnalytics analytics)
        {
            Progress = progress;
        }

        private void OnScanFinished(Dictionary<DriveInfo, List<FileEntry>> result, ScanAnalytics analytics)
        {
            _dispatcher.Invoke(() =>
            {
                if (_isCancelling)
                {
                    EndCancelled();
                    return;
                }

                Progress = 0;
                StatusText = _language.GetTranslation("FileFusion.Scan.Comparing");
                _comparer.Compare(_config, result ?? new Dictionary<DriveInfo, List<FileEntry>>(), analytics);
            });
        }

        /// <summary>
        /// The scan and the comparison also end this way when they fail.
        /// </summary>
        private void OnCancelled(ScanAnalytics analytics)
        {
            _dispatcher.Invoke(() =>
            {
                if (_isCancelling)
                {
                    EndCancelled();
                    return;
                }

                _log?.Warn("Scan ended without a result");
                IsScanning = false;
                StatusText = _language.GetTranslation("FileFusion.Scan.Failed");
                _messageHub.Publish(new IsBusyChanged(false));
            });
        }

        private void OnComparisonFinished(HashSet<DuplicateBlock> result, ScanAnalytics analytics)
        {
            _dispatcher.Invoke(() =>
            {
                if (_isCancelling)
                {
                    EndCancelled();
                    return;
                }

                IsScanning = false;
                _messageHub.Publish(new IsBusyChanged(false));

                if (result == null || result.Count == 0)
                {
                    _log?.Info("Scan finished without duplicates");
                    Progress = 100;
                    StatusText = _language.GetTranslation("FileFusion.Scan.NoDuplicates");
                    return;
                }

                _log?.Info("Scan finished with " + result.Count + " duplicate blocks");
                _messageHub.Publish(new GoToViewWithAnalytics(View.Candidates, analytics));
            });
        }

        /// <summary>
        /// Ends a cancelled run: releases the busy state, then goes back to the page before the scan,
        /// or to the page the user chose while the scan ran.
        /// </summary>
        private void EndCancelled()
        {
            if (!IsScanning) return;

            IsScanning = false;
            _isCancelling = false;
            Progress = 0;
            StatusText = _language.GetTranslation("FileFusion.Scan.Cancelled");
            _messageHub.Publish(new IsBusyChanged(false));
            _messageHub.Publish(new GoToPreviousView());
        }
    }
}

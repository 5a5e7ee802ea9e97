using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using FileFusion.Interfaces;
using FileFusion.Model.Mediator;
using FileFusion.Model.Messages;
using FileFusion.View.Controls;
using FusionGlobal.Models;
using FusionReplacement;

namespace FileFusion.ViewModel.ViewModels
{
    /// <summary>
    ///     DeduplicationViewModel: replaces the selected duplicates of a scan with hard links, shows
    ///     the progress, counts the savings and hands the result to the report page.
    /// </summary>
    public class DeduplicationViewModel : BaseViewModel
    {
        private readonly IAbLog _log;
        private readonly IMessageHub _messageHub;
        private readonly ReplacementController _replacementController;
        private readonly ISavingsLimitationService _limitationService;
        private bool _isReplacing;
        private int _progress;

        public ScanAnalytics Analytics { get; }

        public FusionAnalytics FusionAnalytics { get; private set; }

        public int Progress
        {
            get => _progress;
            private set => SetProperty(ref _progress, value);
        }

        /// <summary>
        /// The view's animation, handed over before the replace command runs.
        /// </summary>
        public FileProcessingAnimation PulsateAnimation { get; set; }

        public ICommand ExecuteReplaceCommand { get; }

        public ICommand CancelCommand { get; }

        public DeduplicationViewModel(IAbLog log,
                                      IMessageHub messageHub,
                                      ReplacementController replacementController,
                                      ISavingsLimitationService limitationService,
                                      ScanAnalytics analytics)
        {
            _log = log;
            _messageHub = messageHub;
            _replacementController = replacementController;
            _limitationService = limitationService;
            Analytics = analytics;

            ExecuteReplaceCommand = new RelayCommand(ExecuteReplace);
            CancelCommand = new RelayCommand(Cancel);

            _replacementController.ProgressUpdated += (progress, _) => Progress = progress;
            _replacementController.Finished += fusionAnalytics => EndReplace(fusionAnalytics, true);
            _replacementController.Cancelled += fusionAnalytics => EndReplace(fusionAnalytics, false);
            _replacementController.Failed += (error, _) =>
            {
                _log?.Error("Replacing the duplicates failed", error);
                EndReplace(FusionAnalytics, true);
            };
            _messageHub.Subscribe<CancelCurrentProcess>(_ => Cancel(null));
        }

        private void ExecuteReplace(object obj)
        {
            // The worker links the selected files of each selected block to the first of them.
            var blocks = new ObservableCollection<DuplicateBlock>(
                Analytics?.ScannedDuplicates?.Where(b => b.IsSelected) ?? Enumerable.Empty<DuplicateBlock>());
            FusionAnalytics = new FusionAnalytics
            {
                ScanAnalytics = Analytics,
                TotalDuplicates = blocks.Sum(b => b.Duplicates.Count(d => d.IsSelected))
            };

            _log?.Info($"Replacing the duplicates of {blocks.Count} blocks...");
            _isReplacing = true;
            Progress = 0;
            _messageHub.Publish(new IsBusyChanged(true));
            _replacementController.ReplaceFiles(blocks, FusionAnalytics);
        }

        private void Cancel(object obj)
        {
            if (!_isReplacing) return;

            _log?.Info("[CMD] Cancelling replacement...");
            // Keeps the navigation locked until the worker reports that it has stopped.
            _messageHub.Publish(new IsBusyChanged(false, true));
            _replacementController.Cancel();
        }

        /// <summary>
        /// Files replaced before a cancel or an error stay replaced, so their savings count too.
        /// </summary>
        private void EndReplace(FusionAnalytics fusionAnalytics, bool toReport)
        {
            if (!_isReplacing) return;

            _isReplacing = false;
            _log?.Info($"Replacement ended: {fusionAnalytics.Replacements} files, {fusionAnalytics.ActualSavings} bytes saved");
            _limitationService.AddSavings(fusionAnalytics.ActualSavings);
            _messageHub.Publish(new IsBusyChanged(false));
            _messageHub.Publish(new StatisticsChanged());
            // The candidates page hid the navigation when the replace was started.
            Mediator.Instance.NotifyColleagues(MediatorToken.ShowNavigation);

            if (toReport)
                _messageHub.Publish(new GoToReportView(fusionAnalytics));
            else
                _messageHub.Publish(new GoToPreviousView());
        }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbLanguage.Interface;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using FileFusion.Interfaces;
using FileFusion.Model;
using FileFusion.Model.Messages;
using FusionGlobal.Models;
using FusionMonitoring;
using FusionMonitoring.Model;
using FusionMonitoring.Services;
using FusionReplacement;

namespace FileFusion.ViewModel.Notifications;

/// <summary>
/// One notification for one duplicate block. Fuse links the block's files through the replace
/// path, skip leaves them; with Remember the answer covers every block still to be shown, a
/// remembered skip puts the files on the AutoScan blacklist, and all notifications close.
/// </summary>
public class NotificationViewModel : BaseViewModel
{
    public delegate NotificationViewModel Factory(NotificationModel notificationModel);

    private readonly IAbLog _log;
    private readonly ILanguage _language;
    private readonly IMessageHub _messageHub;
    private readonly ReplacementController _replacementController;
    private readonly MonitoringBlacklistManagerService _blacklistManagerService;
    private readonly ISavingsLimitationService _savingsLimitationService;

    /// <summary>
    /// Raised with true when the user fused, false when the user skipped.
    /// </summary>
    public event Action<bool> Result;

    public event Action CloseAllDetectionNotifications;

    public NotificationModel Model { get; }
    public DuplicateBlock CurrentBlock { get; set; }
    public ObservableCollection<Duplicate> Duplicates { get; set; }
    /// <summary>
    /// The current block and every block shown after it.
    /// </summary>
    public List<DuplicateBlock> DuplicateBlocks { get; set; }
    public bool IsDetectionNotification { get; set; }
    public bool ShowFuseButton { get; set; }
    public bool ShowDeleteButton { get; set; }
    public bool ShowSkipButton { get; set; }
    public bool ShowRememberCheckbox { get; set; }
    public bool Remember { get; set; }

    public string Title => _language.GetTranslation($"FileFusion.Notification.{Model.NotificationType}.Title");

    /// <summary>
    /// The fused paths of this block when the message carried them, else its duplicates' paths.
    /// </summary>
    public IEnumerable<string> FilePaths => Model.ReplacedFiles != null && Model.ReplacedFiles.TryGetValue(CurrentBlock.BlockName, out var files)
        ? files
        : Duplicates.Select(duplicate => duplicate.FilePath);

    public ICommand FuseCommand { get; }
    public ICommand SkipCommand { get; }

    public NotificationViewModel(NotificationModel notificationModel,
        IAbLog log,
        ILanguage language,
        IMessageHub messageHub,
        ReplacementController replacementController,
        MonitoringBlacklistManagerService blacklistManagerService,
        ISavingsLimitationService savingsLimitationService)
    {
        Model = notificationModel;
        _log = log;
        _language = language;
        _messageHub = messageHub;
        _replacementController = replacementController;
        _blacklistManagerService = blacklistManagerService;
        _savingsLimitationService = savingsLimitationService;

        FuseCommand = new RelayCommand(Fuse);
        SkipCommand = new RelayCommand(Skip);
    }

    private List<DuplicateBlock> AnsweredBlocks => Remember ? DuplicateBlocks : [CurrentBlock];

    private void Fuse(object obj)
    {
        // The trial limit stays in force here as on the start page.
        if (_savingsLimitationService.IsLimitExceeded())
        {
            _messageHub.Publish(new ShowBuyScreen());
        }
        else
        {
            _replacementController.Finished += analytics =>
            {
                _savingsLimitationService.AddSavings(analytics.ActualSavings);
                _messageHub.Publish(new StatisticsChanged());
            };
            _replacementController.ReplaceFiles(new ObservableCollection<DuplicateBlock>(AnsweredBlocks), new FusionAnalytics { ScanAnalytics = new ScanAnalytics(_log) });
        }
        Answer(true);
    }

    private void Skip(object obj)
    {
        if (Remember)
        {
            foreach (var duplicate in AnsweredBlocks.SelectMany(block => block.Duplicates).OfType<AutoScanDuplicate>())
            {
                _blacklistManagerService.AddFileToBlacklist(new FileMetaData { Name = duplicate.Name, Path = duplicate.Path, MonitorPath = duplicate.MonitorPath, Hash = duplicate.Hash });
            }
        }
        Answer(false);
    }

    private void Answer(bool fused)
    {
        if (Remember)
        {
            CloseAllDetectionNotifications?.Invoke();
        }
        else
        {
            Result?.Invoke(fused);
        }
    }
}

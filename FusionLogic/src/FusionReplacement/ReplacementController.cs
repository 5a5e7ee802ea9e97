/*
 * Lets callers start, watch and cancel a replace run over duplicate blocks through one
 * AsyncReplaceWorker. Every event subscription, the trial flag and the active state pass straight
 * through to that worker, so handlers attach to the worker itself.
 */
using System.Collections.ObjectModel;
using FusionGlobal.Helper;
using FusionGlobal.Models;
using FusionLogic.AsyncWorker;

namespace FusionReplacement;

public class ReplacementController(AsyncReplaceWorker replaceWorker)
{
    public event AsyncReplaceWorker.ReplaceDuplicateProgressEvent ProgressUpdated
    {
        add => _replaceWorker.ProgressUpdated += value;
        remove => _replaceWorker.ProgressUpdated -= value;
    }

    public event AsyncReplaceWorker.ReplaceDuplicateFinishedEvent Finished
    {
        add => _replaceWorker.Finished += value;
        remove => _replaceWorker.Finished -= value;
    }

    public event AsyncReplaceWorker.CancelReplaceProcessEvent Cancelled
    {
        add => _replaceWorker.Cancelled += value;
        remove => _replaceWorker.Cancelled -= value;
    }

    public event CommonEvents.OperationFailedEvent Failed
    {
        add => _replaceWorker.Failed += value;
        remove => _replaceWorker.Failed -= value;
    }

    public bool IsTrial
    {
        get => _replaceWorker.IsTrial;
        set => _replaceWorker.IsTrial = value;
    }

    public bool IsActive => _replaceWorker.IsActive;

    private readonly AsyncReplaceWorker _replaceWorker = replaceWorker;

    /// <summary>
    /// Starts the worker with the given blocks and analytics without any check here, so whether a
    /// second run may start while one is active is left to Execute.
    /// </summary>
    public void ReplaceFiles(ObservableCollection<DuplicateBlock> duplicateBlocks, FusionAnalytics analytics)
    {
        _replaceWorker.Execute(duplicateBlocks, analytics);
    }

    public void Cancel()
    {
        // Cancel is forwarded only while a run is active and not yet cancelled, so calling this
        // when idle or a second time does nothing.
        if (_replaceWorker.IsActive && !_replaceWorker.IsCancelled)
        {
            _replaceWorker.Cancel();
        }
    }
}

/*
 * Restores files that were replaced by hardlinks, running on a BackgroundWorker so callers get
 * progress, completion, cancellation and failure as events. Execute hands a list of ReversionEntry
 * items to ReverseChanges on the worker thread. For each entry, ReverseChanges takes the
 * references that still exist on disk and passes each to ReplaceFile, which overwrites it with a
 * separate copy of the source file. Outcomes go into one UndoAnalytics object whose file lists are
 * renewed per entry, and only a one-entry run returns it as the result. WorkerCompleted then picks
 * one outgoing event from how the run ended.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using AbLog.Commons.Interfaces;
using FusionGlobal.Helper;
using FusionGlobal.Models;
using FusionHardlink;
using static System.Math;

namespace FusionReversion.AsyncWorker;

public class AsyncReversionWorker
{
    private readonly IAbLog _log;
    private readonly IHardlinkDetector _hardlinkDetector;
    private readonly BackgroundWorker _worker;
    public delegate void ReversionProgressEvent(int progress);
    public delegate void ReversionFinishedEvent();
    public delegate void ReversionEntryFinishedEvent(UndoAnalytics analytics);
    public delegate void ReversionCancelledEvent();

    public event ReversionProgressEvent ProgressUpdated;
    public event ReversionFinishedEvent Finished;
    public event ReversionEntryFinishedEvent EntryFinished;
    public event ReversionCancelledEvent Cancelled;
    public event CommonEvents.OperationFailedEvent Failed;
    public bool IsActive => _worker.IsBusy;
    /// <summary>
    /// Execute clears this flag and only WorkerCompleted sets it, after a cancelled run, so it
    /// stays true until the next Execute.
    /// </summary>
    public bool IsCancelled { get; private set; }


    public AsyncReversionWorker(IAbLog log, IHardlinkDetector hardlinkDetector)
    {
        _log = log;
        _hardlinkDetector = hardlinkDetector;
        _worker = new BackgroundWorker {WorkerReportsProgress = true, WorkerSupportsCancellation = true};
        _worker.ProgressChanged += ProgressChanged;
        _worker.RunWorkerCompleted += WorkerCompleted;
        _worker.DoWork += ReverseChanges;
    }

    public void Execute(List<ReversionEntry> entries)
    {
        IsCancelled = false;
        // RunWorkerAsync throws InvalidOperationException while a run is still busy; the list
        // becomes the DoWork argument and is read on the worker thread.
        _worker.RunWorkerAsync(entries);
    }

    public void Cancel()
    {
        // CancelAsync only sets CancellationPending; ReverseChanges polls it before each entry and
        // each reference, so a file copy already under way completes first.
        if (_worker.IsBusy) _worker.CancelAsync();
    }

    private void ReverseChanges(object sender, DoWorkEventArgs e)
    {
        // A null or wrong-typed argument throws here, which BackgroundWorker hands to
        // WorkerCompleted as e.Error, so subscribers get Failed.
        if (e.Argument is not List<ReversionEntry> entries)
            throw new ArgumentNullException();

        // One instance serves every entry; each pass gives it fresh lists and resets
        // IsCompletelyRemoved, so after the loop it holds only the last processed entry's outcome.
        var itemAnalytics = new UndoAnalytics();

        for (var i = 0;
             i <
             entries.Count;
             i++)
        {
            itemAnalytics.Entry = entries[i];
            itemAnalytics.FailedFiles = new List<string>();
            itemAnalytics.PassedFiles = new List<string>();
            itemAnalytics.IsCompletelyRemoved = true;

            // Entries without references are skipped before the cancellation check and produce no
            // progress report.
            if (itemAnalytics.Entry.References == null || itemAnalytics.Entry.References.Count == 0)
            {
                _log?.Fatal(
                    "No reference entry for Reversion entry has been found. Check why this has happened. This should definitely not happen.");
                continue;
            }

            if (_worker.CancellationPending)
            {
                e.Cancel = true;
                break;
            }

            var existingReferences = GetOnlyExistingFiles(itemAnalytics.Entry.References);

            _log?.Info($"Found {existingReferences.Count()} existing references");

            // When the source file is gone, the first existing reference becomes the copy source.
            // The old source path takes that reference's place, so it is recorded and the new
            // source drops out of the lazy existingReferences below.
            if (!File.Exists(itemAnalytics.Entry.SourceFile))
            {
                _log?.Info(
                    "The declared original file is not available anymore, therefore, " +
                    "it will be switched with an existing link from the references.");
                if (existingReferences.Any())
                {
                    var oldSource = itemAnalytics.Entry.SourceFile;
                    itemAnalytics.Entry.SourceFile = existingReferences.First();
                    itemAnalytics.Entry.References[itemAnalytics.Entry.References.IndexOf(itemAnalytics.Entry.SourceFile)] = oldSource;
                }
                else
                {
                    _log?.Info($"No references for {itemAnalytics.Entry.SourceFile} are existing. Maybe they were deleted lately.");
                }
            }

            foreach (var element in existingReferences)
            {
                if (_worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                try
                {
                    if (ReplaceFile(itemAnalytics.Entry.SourceFile, element))
                        itemAnalytics.PassedFiles.Add(element);
                    else
                    {
                        itemAnalytics.FailedFiles.Add(element);
                        itemAnalytics.IsCompletelyRemoved = false;
                    }
                }
                catch (Exception ex) when (ex is ArgumentOutOfRangeException or System.Reflection.TargetInvocationException)
                {
                    // These two exception types count the file as passed but mark the entry as not
                    // completely removed; any other exception from ReplaceFile escapes and ends
                    // the whole run through e.Error and Failed.
                    _log?.Warn("Undone: " + element + " (\"" + ex.Message + "\")");
                    itemAnalytics.PassedFiles.Add(element);
                    itemAnalytics.IsCompletelyRemoved = false;
                }
            }

            // Progress is taken before entry i counts as done: with 4 entries the reports are 0,
            // 25, 50 and 75.
            var progress = (double) i / entries.Count * 100;
            _worker.ReportProgress((int) Round(progress, 0));
        }

        // With several entries e.Result stays null, which WorkerCompleted treats as the signal to
        // raise Finished.
        if (entries.Count == 1)
            e.Result = itemAnalytics;

        if (_worker.CancellationPending)
        {
            e.Cancel = true;
        }
    }

    private IEnumerable<string> GetOnlyExistingFiles(IEnumerable<string> files)
    {
        // Where is deferred, so File.Exists runs again each time the sequence is enumerated:
        // Count, Any, First and the foreach each re-check the disk.
        return files.Where(path => File.Exists(path));
    }

    private void ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
        _log?.Debug($"{e.ProgressPercentage} %");
        ProgressUpdated?.Invoke(e.ProgressPercentage);
    }

    private void WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        if (e.Cancelled)
        {
            IsCancelled = true;
            Cancelled?.Invoke();
            _log?.Info("Reversion Operation Cancelled");
        }
        else if (e.Error != null)
        {
            _log?.Error("Unexpected error occurred during Undo.", e.Error);
            Failed?.Invoke(e.Error, null);
        }

        // After a cancel or an error only Cancelled or Failed is raised: e.Result would throw.
        // Finished runs when there is no single-entry result or no EntryFinished subscriber.
        else if (e.Result != null && EntryFinished != null)
            EntryFinished.Invoke((UndoAnalytics) e.Result);
        else
            Finished?.Invoke();
    }

    private bool ReplaceFile(string original, string candidate)
    {
        // Only hardlinks and files on network drives are rewritten; any other file returns false
        // and ReverseChanges lists it as failed.
        if (_hardlinkDetector.IsHardlink(candidate) ||
            new DriveInfo(Path.GetPathRoot(candidate)).DriveType == DriveType.Network)
        {
            try
            {
                // Deleting the candidate first removes its directory entry, so File.Copy creates a
                // new file at that path with no tie to the source's data.
                File.Delete(candidate);
                File.Copy(original, candidate, true);
                var originalInfo = new FileInfo(original);
                var candidateInfo = new FileInfo(candidate);
                var security = originalInfo.GetAccessControl();
                // Passing false allows inheritance on the copied descriptor, so the candidate
                // keeps the source's explicit rules and can also take inherited rules from its own
                // folder.
                security.SetAccessRuleProtection(false, true);
                candidateInfo.SetAccessControl(security);
            }
            catch (Exception ex)
            {
                // Any failure from the delete onward returns false; by then the candidate may
                // already be gone or may lack the source's permissions.
                _log?.Error(candidate + " failed to restore", ex);
                return false;
            }
        }
        else
        {
            _log?.Info("No need to restore, because it is no hardlink: " + candidate);
            return false;
        }

        _log?.Info(candidate + " restored successfully");
        return true;
    }
}

/*
 * Replaces selected duplicate files with hard links to one source copy on a BackgroundWorker
 * thread. Execute stores the blocks and analytics and starts the worker. The worker first turns
 * each selected block into a reversion entry, with the first selected file as the source and the
 * rest as references, and saves those entries as a backup. It then links each reference and trims
 * the entries to what was actually replaced before updating or removing that backup. Progress,
 * completion, cancellation and failure are raised as events from the worker's callbacks, and
 * afterwards the network files go to the network drive helper while a separate thread removes
 * leftover temporary files.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using AbLanguage.Interface;
using AbLog.Commons;
using FusionGlobal.Dialogs;
using FusionGlobal.Helper;
using FusionGlobal.Models;
using FusionHardlink;
using FusionReversion;
using FusionReversion.Models;

namespace FusionLogic.AsyncWorker;

/// <summary>
/// Per-run state lives in fields that are reset partly in Execute and partly in WorkerCompleted, so
/// an instance runs one job at a time; calling RunWorkerAsync on a busy BackgroundWorker throws
/// InvalidOperationException.
/// </summary>
public class AsyncReplaceWorker
{
    public delegate void ReplaceDuplicateProgressEvent(int progress, FusionAnalytics analytics);

    public delegate void ReplaceDuplicateFinishedEvent(FusionAnalytics analytics);

    public delegate void CancelReplaceProcessEvent(FusionAnalytics analytics);

    private readonly ILanguage _language;
    private readonly Dispatcher _dispatcher;
    private readonly IHardlinkManager _hardlinkManager;
    private readonly BackgroundWorker _worker;
    private readonly NetworkDriveHelper _networkDriveHelper;
    /// <summary>
    /// Filled by CreateBackupList, trimmed in ReplaceAllDuplicates to the references actually
    /// linked, and cleared in WorkerCompleted.
    /// </summary>
    private readonly List<ReversionEntry> _reversionEntries;
    private readonly ReversionManager _reversionManager;

    /// <summary>
    /// Network paths linked in this run, with each source added once; passed to the helper and
    /// cleared on completion.
    /// </summary>
    private readonly List<string> _networkFiles;
    /// <summary>
    /// Temporary link files whose deletion failed; a new list is created by each Execute and read
    /// later by the cleanup thread.
    /// </summary>
    private List<string> _filesToBeDeleted;

    public ObservableCollection<DuplicateBlock> Duplicates { get; private set; }

    public event ReplaceDuplicateProgressEvent ProgressUpdated;

    public event ReplaceDuplicateFinishedEvent Finished;

    public event CancelReplaceProcessEvent Cancelled;

    public event CommonEvents.OperationFailedEvent Failed;

    public bool IsActive => _worker.IsBusy;

    /// <summary>
    /// Only changes how a cancel is reported in WorkerCompleted.
    /// </summary>
    public bool IsTrial { get; internal set; }

    public FusionAnalytics Analytics { get; private set; }

    public bool IsCancelled { get; private set; }

    public AsyncReplaceWorker(ILanguage language, IHardlinkManager hardlinkManager,
        NetworkDriveHelper.Factory networkDriveHelperFactory, ReversionManager reversionManager, Dispatcher dispatcher)
    {
        _language = language;
        _dispatcher = dispatcher;
        // The helper is created with a null argument; after a run it records the files linked on
        // network drives and forgets dead ones.
        _networkDriveHelper = networkDriveHelperFactory.Invoke(null);
        _hardlinkManager = hardlinkManager;
        _reversionManager = reversionManager;

        _reversionEntries = [];
        _networkFiles = [];

        // Handlers are wired once for the instance's lifetime; DoWork runs on a pool thread, while
        // ProgressChanged and RunWorkerCompleted run on the starting thread's synchronization
        // context, such as the WPF dispatcher.
        _worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
        _worker.ProgressChanged += ProgressChanged;
        _worker.RunWorkerCompleted += WorkerCompleted;
        _worker.DoWork += ReplaceAllDuplicates;
    }

    /// <summary>
    /// Builds one reversion entry per selected block with at least two selected files, reporting
    /// progress for each such block, then saves the entries and shows a retry dialog on failure.
    /// Returns the saved container, or null when nothing was saved, the user chose Ignore or
    /// Cancel, or cancellation was pending. Example: selected files A, B, C yield source A with
    /// references B and C.
    /// </summary>
    private ReversionContainer CreateBackupList(DoWorkEventArgs e)
    {
        ReversionContainer backupList = null;

        try
        {
            var itemProcessed = 0;
            decimal progress;

            foreach (var duplicateBlock in Duplicates)
            {
                if (duplicateBlock.IsSelected)
                {
                    var duplicates = duplicateBlock.Duplicates.Where(x => x.IsSelected).ToArray();
                    // A single selected file leaves nothing to link, so the block is skipped
                    // without reporting progress.
                    if (duplicates.Count() < 2) continue;

                    var firstElement = duplicates[0];
                    var entry = new ReversionEntry { SourceFile = firstElement.FilePath };
                    List<string> referenceFiles = [];

                    for (var i = 1; i < duplicates.Length; i++)
                    {
                        if (_worker.CancellationPending)
                        {
                            // Returns before saving; the entries gathered so far stay in the list,
                            // and ReplaceAllDuplicates sees the pending cancel.
                            return backupList;
                        }

                        try
                        {
                            referenceFiles.Add(duplicates[i].FilePath);
                        }
                        catch (PathTooLongException tooLongException)
                        {
                            Analytics?.ScanAnalytics?.Log?.Error(tooLongException);
                        }
                    }

                    if (referenceFiles.Count > 0)
                    {
                        entry.References = referenceFiles;
                        _reversionEntries.Add(entry);
                    }

                    itemProcessed++;
                    // Divides by the count of all blocks, selected or not; for example, the second
                    // counted block out of 4 reports 50.
                    progress = (decimal)itemProcessed / Duplicates.Count * 100;
                    _worker.ReportProgress((int)Math.Round(progress));
                }
            }

            if (_reversionEntries.Count > 0)
            {
                Analytics?.ScanAnalytics?.Log?.Info("Save Backup");

                // Set before the save is attempted; choosing Ignore in the dialog turns it off
                // again.
                Analytics.IsUndoAvailable = true;

                var retry = true;
                do
                {
                    backupList = TrySaveBackup();
                    if (backupList == null)
                    {
                        BackupOperationDialog dialog = null;
                        // Invoke blocks this worker thread until the dialog closes on the UI
                        // dispatcher; dialog is assigned inside the lambda and read after Invoke
                        // returns.
                        _dispatcher.Invoke(() =>
                        {
                            Analytics?.ScanAnalytics?.Log?.Info("Displaying BackupError dialog...");

                            dialog = new BackupOperationDialog(_language,
                                _language.GetTranslation("FileFusion.Dialog.BackupError.Title"),
                                _language.GetTranslation("FileFusion.Dialog.BackupError.Description"));

                            dialog.ShowDialog();
                        });

                        // Retry loops back to save again, while Cancel requests cancellation so
                        // that ReplaceAllDuplicates stops before linking anything.
                        switch (dialog.Result)
                        {
                            case BackupOperationDialog.Results.Retry:
                                Analytics?.ScanAnalytics?.Log?.Info("User chose to retry.");
                                retry = true;
                                break;
                            case BackupOperationDialog.Results.Ignore:
                                Analytics?.ScanAnalytics?.Log?.Info("User chose to ignore error.");
                                retry = false;
                                Analytics.IsUndoAvailable = false;
                                break;
                            case BackupOperationDialog.Results.Cancel:
                                Analytics?.ScanAnalytics?.Log?.Info("User chose to cancel backup.");
                                retry = false;
                                _worker.CancelAsync();
                                e.Cancel = true;
                                break;
                        }
                    }
                    else
                    {
                        retry = false;
                    }
                } while (retry);
            }
            else
            {
                Analytics.IsUndoAvailable = false;
            }
        }
        catch (Exception exception)
        {
            Analytics?.ScanAnalytics?.Log?.Error("Could not create backup list", exception);
            // Rethrown so the worker completes with e.Error, which WorkerCompleted reports through
            // Failed.
            throw;
        }

        return backupList;
    }

    // Saves the backup created by CreateBackupList()
    private ReversionContainer TrySaveBackup()
    {
        // Any exception becomes a null result, which CreateBackupList treats as a failed save and
        // answers with the dialog.
        try
        {
            return _reversionManager.SaveBackup(_reversionEntries, Analytics);
        }
        catch (Exception e)
        {
            Analytics?.ScanAnalytics?.Log?.Error(e);
        }

        return null;
    }

    /// <summary>
    /// DoWork handler: builds and saves the backup, links each entry's references to its source in
    /// order while recording results in Analytics, then shrinks the saved backup to what was
    /// linked.
    /// </summary>
    private void ReplaceAllDuplicates(object sender, DoWorkEventArgs e)
    {
        var reversionContainer = CreateBackupList(e);

        if (_worker.CancellationPending)
        {
            // Nothing was replaced, so a backup saved just before the cancel is not kept as a run.
            if (reversionContainer != null) _reversionManager.RemoveBackup(reversionContainer);
            e.Result = Analytics;
            e.Cancel = true;
            return;
        }

        var itemProcessed = 0;

        Analytics?.ScanAnalytics?.Log?.Info(
            $"Starting deduplication process for {Duplicates.Count} candidates ({_reversionEntries.Count} entries)...");

        foreach (var entry in _reversionEntries)
        {
            var replacedFileList = new List<string>();
            var notFoundList = new List<string>();

            // Marks whether this entry's source has already been counted once in Replacements.
            var hardlinkRef = false;

            for (var i = 0; i < entry.References.Count; i++)
            {
                if (_worker.CancellationPending)
                {
                    e.Result = Analytics;
                    // This break only leaves the inner loop; the results so far are still recorded
                    // and the check below sets e.Cancel. The references not reached leave the entry.
                    notFoundList.AddRange(entry.References.Skip(i));
                    break;
                }

                try
                {
                    var replacedFile = ReplaceFile(entry.SourceFile, entry.References[i]);

                    if (!string.IsNullOrWhiteSpace(replacedFile))
                    {
                        replacedFileList.Add(replacedFile);

                        // Example: an entry whose source gets 3 links adds 3 for the links plus 1
                        // for the source, so Replacements rises by 4.
                        Analytics.Replacements++;

                        // for each sourcefile +1 to hardlink refs
                        if (!hardlinkRef)
                        {
                            Analytics.Replacements++;
                            hardlinkRef = true;
                        }
                    }
                    else
                    {
                        // file could not be replaced so it is not a hardlink
                        notFoundList.Add(entry.References[i]);
                        Analytics?.ScanAnalytics?.Log?.Warn("Failed to create hardlink: '" + entry.References[i] + "'");
                    }
                }
                catch (PathTooLongException pathTooLongException)
                {
                    Analytics?.ScanAnalytics?.Log?.Warn(pathTooLongException);
                }
            }

            // add replaced files to analytics data
            if (replacedFileList.Count > 0)
            {
                // A source linked earlier on the same Analytics object keeps its list, and Union
                // adds only new paths: existing [B] joined with [B, C] gives [B, C] and logs 1
                // new.
                if (Analytics.ReplacedFiles.TryGetValue(entry.SourceFile, out var existingList))
                {
                    var count = existingList.Count;
                    var newList = existingList.Union(replacedFileList).ToList();
                    Analytics.ReplacedFiles[entry.SourceFile] = newList;

                    Analytics?.ScanAnalytics?.Log?.Info(
                        $"{count} entries were already recorded for '{entry.SourceFile}'. Added {newList.Count - count} new replacements...");
                }
                else
                {
                    Analytics.ReplacedFiles.Add(entry.SourceFile, replacedFileList);
                }
            }

            // remove ghost files
            if (notFoundList.Count > 0)
            {
                foreach (var file in notFoundList)
                {
                    entry.References.Remove(file);
                }
            }

            itemProcessed++;
            // Progress here counts entries; with 4 entries, the third reports 75.
            var progress = (decimal)itemProcessed / _reversionEntries.Count * 100;
            _worker.ReportProgress((int)Math.Round(progress));

            // Checked after the entry's results are recorded, so a cancel inside the inner loop
            // also ends this loop with itemProcessed already counting this entry.
            if (_worker.CancellationPending)
            {
                e.Result = Analytics;
                e.Cancel = true;

                break;
            }
        }

        // Runs even after a cancel, so the backup reflects only the references actually replaced:
        // the entries not reached and those left without a reference are dropped, and a run that
        // linked nothing leaves no record.
        _reversionEntries.RemoveRange(itemProcessed, _reversionEntries.Count - itemProcessed);
        // With 5 entries and a cancel during the second, itemProcessed is 2, so the line above
        // removes 3 entries and this one drops any of the remaining 2 left without a linked
        // reference.
        _reversionEntries.RemoveAll(x => x.References.Count == 0);
        if (reversionContainer != null)
        {
            if (_reversionEntries.Count > 0) _reversionManager.UpdateBackup(reversionContainer, _reversionEntries);
            else _reversionManager.RemoveBackup(reversionContainer);
        }
    }

    private void ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
        Analytics?.ScanAnalytics?.Log?.Debug($"{e.ProgressPercentage} %");
        // Runs on the starting thread and forwards the percentage along with the shared Analytics
        // object.
        ProgressUpdated?.Invoke(e.ProgressPercentage, Analytics);
    }

    private void WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        // In trial mode a cancel raises Finished instead of Cancelled and leaves IsCancelled false.
        if (e.Cancelled)
        {
            if (!IsTrial)
            {
                IsCancelled = true;
                Analytics.ProcessCancelled = true;
                Analytics?.ScanAnalytics?.Log?.Info("Replacement Operation Cancelled");

                Cancelled?.Invoke(Analytics);
            }
            else
            {
                IsCancelled = false;
                Analytics.ProcessCancelled = false;
                Analytics?.ScanAnalytics?.Log?.Info("Trial Version Operation Cancelled");
                Finished?.Invoke(Analytics);
            }
        }
        else if (e.Error != null)
        {
            Analytics?.ScanAnalytics?.Log?.Error("Deduplication worker completed with an error.", e.Error);
            Failed?.Invoke(e.Error, null);
        }
        else
        {
            Analytics?.ScanAnalytics?.Log?.Info("Deduplication worker completed successfully.");
            Finished?.Invoke(Analytics);
        }

        // This reset runs after the events are raised, in every outcome.
        _reversionEntries.Clear();
        _networkDriveHelper.SaveNetworkFiles(_networkFiles);
        _networkFiles.Clear();

        // cleanup duplicate files in the background
        var cleanupThread = new Thread(CleanupFiles);
        // CleanupFiles reads _filesToBeDeleted on its own thread; a later Execute assigns a new
        // list rather than clearing this one.
        cleanupThread.Start();
    }

    /// <summary>
    /// Reuses a passed analytics object, so Replacements, ReplacedFiles and SkippedFiles accumulate
    /// across calls that share it.
    /// </summary>
    public void Execute(ObservableCollection<DuplicateBlock> duplicateBlocks, FusionAnalytics analytics)
    {
        // A null analytics object gets a fresh one.
        Analytics = analytics ?? new FusionAnalytics();
        Analytics.ScanAnalytics ??= new ScanAnalytics();
        IsCancelled = false;

        Duplicates = duplicateBlocks;
        foreach (var duplicateBlock in duplicateBlocks)
        {
            Analytics?.ScanAnalytics?.Log?.Info("Duplicate list of files in BlockName " + duplicateBlock.BlockName +
                                                " to replace in worker " + string.Join(" | ",
                                                    duplicateBlock.Duplicates.Select(c => c.FilePath)));
        }

        _filesToBeDeleted = [];
        _worker.RunWorkerAsync();
    }

    public void Cancel()
    {
        _worker.CancelAsync();
    }

    /// <summary>
    /// Turns targetFile into a hard link to sourceFile in two steps: a link named target plus
    /// "_hl.tmp" is created beside the target (C:\d\b.txt gets C:\d\b.txt_hl.tmp), then
    /// File.Replace moves it over the target. Returns the target path on success; otherwise it
    /// returns null and records the target in SkippedFiles.
    /// </summary>
    private string ReplaceFile(string sourceFile, string targetFile)
    {
        if (sourceFile == null)
        {
            Analytics?.ScanAnalytics?.Log?.Info("sourceFile is null");
            return null;
        }

        // Check if file is already hard-linked
        if (_hardlinkManager.IsHardlink(targetFile))
        {
            Analytics?.ScanAnalytics?.Log?.Info($"'{targetFile}' is already a hardlink");
            Analytics.SkippedFiles.Add(targetFile);
            return null;
        }

        // check if file is locked
        if (IsFileLocked(new FileInfo(sourceFile)))
        {
            Analytics?.ScanAnalytics?.Log?.Info("File is locked: '" + sourceFile + "'");
            Analytics.SkippedFiles.Add(targetFile);
            return null;
        }

        // 1. Create hardlink temp copy
        // link-1 --> link-2-temp
        var tmpFile = targetFile + "_hl.tmp";

        var success = false;
        try
        {
            // Create hard link file; may throw if the file is already taken.
            success = _hardlinkManager.CreateHardlink(tmpFile, sourceFile);
        }
        catch (Exception e)
        {
            Analytics?.ScanAnalytics?.Log?.Error("Exception while creating hardlink temp copy of: " + sourceFile, e);
        }

        // skip to next duplicate if file is not hardlink
        if (!success)
        {
            Analytics?.ScanAnalytics?.Log?.Warn($"Failed to create hardlink: '{targetFile}'");
            Analytics.SkippedFiles.Add(targetFile);
            return null;
        }

        // Replace File
        try
        {
            // Both names must exist for File.Replace; if either is missing the target is skipped.
            if (File.Exists(targetFile) && File.Exists(tmpFile))
            {
                // 2. Replace the temp copy with the file itself using File.Replace()
                // link-2-temp --> link-1
                File.Replace(tmpFile, targetFile, null);

                // Save network drives for dead references cleanup; a UNC root (\\server\share) is a
                // network share, which DriveInfo does not accept.
                var root = Path.GetPathRoot(targetFile);
                var driveType = root.StartsWith(@"\\") ? DriveType.Network : new DriveInfo(root).DriveType;
                if (driveType == DriveType.Network)
                {
                    _networkFiles.Add(targetFile);
                    // The target is added for every link, the source only once per run.
                    if (!_networkFiles.Contains(sourceFile))
                        _networkFiles.Add(sourceFile);
                }
            }
            else
            {
                Analytics?.ScanAnalytics?.Log?.Warn(
                    $"Cannot replace:\n{targetFile} exists: {File.Exists(targetFile)}\n{tmpFile} exists: {File.Exists(tmpFile)}");
                File.Delete(tmpFile);
                Analytics.SkippedFiles.Add(targetFile);
                return null;
            }
        }
        catch (Exception e)
        {
            Analytics?.ScanAnalytics?.Log?.Error($"Replace File failed: '{tmpFile} to '{targetFile}'", e);
            Analytics?.ScanAnalytics?.Log?.Warn($"Hardlink Creation failed for '{targetFile}'");

            try
            {
                File.Delete(tmpFile);
            }
            catch (Exception exception)
            {
                Analytics?.ScanAnalytics?.Log?.Fatal("Undo Process failed!", exception);

                // remove failed files later
                _filesToBeDeleted.Add(tmpFile);
            }

            // skip duplicate
            Analytics.SkippedFiles.Add(targetFile);
            return null;
        }

        // File.Replace() may still delete the original file in some scenarios
        if (!File.Exists(targetFile))
        {
            Analytics?.ScanAnalytics?.Log?.Fatal($"'{targetFile}' does not exist anymore");
        }

        // Each link adds the full source size, so three links to a 10 MB source add 30 MB.
        Analytics.ActualSavings += new FileInfo(sourceFile).Length;

        return targetFile;
    }

    /// <summary>
    /// Runs on its own thread after completion. Each leftover temp file that can be opened
    /// exclusively is removed through the hardlink manager, or moved to the temp folder if that
    /// throws. Finally, the helper is asked to clean dead network references.
    /// </summary>
    private void CleanupFiles()
    {
        var files = _filesToBeDeleted;
        Analytics?.ScanAnalytics?.Log?.Info($"Clean up Files: {files.Count}");
        for (var i = 0; i < files.Count; i++)
        {
            if (!IsFileLocked(new FileInfo(files[i])))
            {
                // Cleanup after replacing files; may throw.
                try
                {
                    if (!_hardlinkManager.RemoveHardlink(files[i]))
                    {
                        Analytics?.ScanAnalytics?.Log?.Info("file cannot be deleted");
                    }
                }
                catch (Exception e)
                {
                    Analytics?.ScanAnalytics?.Log?.Warn(e);
                    // The file keeps its name in the user temp folder; a failed move is only
                    // logged.
                    MoveFilesToTemp(files[i]);
                }
            }
            else
            {
                Analytics?.ScanAnalytics?.Log?.Info($"Cleanup Routine: File cannot be deleted. '{files[i]}'");
            }
        }

        _networkDriveHelper.CleanDeadReferences("");
    }

    private void MoveFilesToTemp(string path)
    {
        try
        {
            File.Move(path, Path.Combine(Path.GetTempPath(), Path.GetFileName(path)));
        }
        catch (Exception e)
        {
            Analytics?.ScanAnalytics?.Log?.Warn(e);
        }
    }

    /// <summary>
    /// Treats a file as locked when it cannot be opened for reading with no sharing, so any
    /// exception, including a missing file, counts as locked; virtual, so a subclass can override
    /// it.
    /// </summary>
    protected virtual bool IsFileLocked(FileInfo file)
    {
        FileStream stream = null;

        try
        {
            stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
        }
        catch (Exception)
        {
            // File is locked
            return true;
        }
        finally
        {
            stream?.Close();
        }
        return false;
    }
}

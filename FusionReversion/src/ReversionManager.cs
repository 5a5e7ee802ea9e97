/*
 * Keeps a list of backups in backup.json under the application's local data folder. Each backup's
 * ReversionEntry list is stored in its own file under Backups, named by the container's GUID.
 * SaveBackup writes the entries and then appends the container to the list. UpdateBackup and
 * RemoveBackup reload the list, change it and write it back; PatchBackup reloads it only to find
 * the container and then rewrites that container's entries file. Restores run through the
 * AsyncReversionWorker, with handlers rewired before each run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AbCommons.Helper;
using AbCommons.Models;
using AbLog.Commons.Interfaces;
using FusionGlobal.Helper;
using FusionGlobal.Models;
using FusionReversion.AsyncWorker;
using FusionReversion.Models;

namespace FusionReversion;

public partial class ReversionManager
{
    private readonly string _folderPath;
    private readonly string _backupEntriesPath;
    private readonly IAbLog _log;
    private readonly AsyncReversionWorker _revWorker;

    /// <summary>
    /// ProgressUpdated, Cancelled and Failed add handlers straight to the worker's events, while
    /// Finished and EntryFinished are this class's own events, raised from ReversionFinished and
    /// ReversionEntryFinished.
    /// </summary>
    public event AsyncReversionWorker.ReversionProgressEvent ProgressUpdated
    {
        add => _revWorker.ProgressUpdated += value;
        remove => _revWorker.ProgressUpdated -= value;
    }

    public event AsyncReversionWorker.ReversionFinishedEvent Finished;
    public event AsyncReversionWorker.ReversionEntryFinishedEvent EntryFinished;

    public event AsyncReversionWorker.ReversionCancelledEvent Cancelled
    {
        add => _revWorker.Cancelled += value;
        remove => _revWorker.Cancelled -= value;
    }

    public event CommonEvents.OperationFailedEvent Failed
    {
        add => _revWorker.Failed += value;
        remove => _revWorker.Failed -= value;
    }

    public bool IsActive => _revWorker.IsActive;

    public ReversionManager(AppInformation appInfo, IAbLog log, AsyncReversionWorker reversionWorker)
    {
        _log = log;
        _revWorker = reversionWorker;
        _folderPath = ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo);
        // Directory.CreateDirectory also creates missing parent folders, so the application folder
        // exists afterwards; backup.json itself is first written by SaveBackups.
        _backupEntriesPath = Path.Combine(_folderPath, "Backups");
        _revWorker.ProgressUpdated += ReversionUpdate;
        if (!Directory.Exists(_backupEntriesPath))
        {
            log?.Error("Backup directory does not exist.");
            var backupFolder = Directory.CreateDirectory(_backupEntriesPath);
            if (backupFolder is {Exists: true})
                log?.Info("Backup directory " + backupFolder.FullName + " created.");
        }
    }

    public ReversionContainer SaveBackup(List<ReversionEntry> entries, FusionAnalytics analytics)
    {
        var container = new ReversionContainer
        {
            Date = DateTime.Now,
            ID = Guid.NewGuid(),
            OperationScanType = analytics.ScanAnalytics.OperationScanType
        };

        // The container is built before this check, so analytics is read even when entries is
        // null; a null return means nothing was written.
        if (entries == null)
        {
            _log?.Error("Backup failed to save.");
            _log?.Error($"Entries: {entries}");
            return null;
        }

        // The entries file takes the container's GUID as its name, with no extension, inside the
        // Backups folder.
        container.BackupPath = $"{_backupEntriesPath}\\{container.ID}";
        container.Analytics = analytics;
        // SaveEntries logs and swallows write errors, so the container joins the list even if its
        // entries file was not written.
        SaveEntries(container.ID, container.BackupPath, entries);
        AddBackup(container);

        return container;
    }

    public void AddBackup(ReversionContainer container)
    {
        // LoadBackups returns null for an unreadable backup.json; it is not overwritten, and the
        // throw lets the caller retry or go on without a backup.
        var backupList = LoadBackups();
        if (backupList == null)
        {
            _log?.Error("Backups cannot be loaded.");
            throw new InvalidDataException("Backups cannot be loaded.");
        }

        backupList.Add(container);
        SaveBackups(backupList);
        _log?.Info("Backup added");
    }

    public void SaveBackups(List<ReversionContainer> containerList)
    {
        try
        {
            // Overwrites the whole file with the given list; errors are logged and not rethrown,
            // so callers get no signal of a failed save.
            SerializationHelper.JsonSerializeToFile(containerList, Path.Combine(_folderPath, "backup.json"));
        }
        catch (Exception ex)
        {
            _log?.Error("Cannot save backup with backup list to " + _folderPath + "backup.json", ex);
            return;
        } 
        _log?.Info("Backups updated");
    }

    public void SaveEntries(Guid containerId, string backupPath, List<ReversionEntry> entries)
    {
        try
        {
            SerializationHelper.JsonSerializeToFile(entries, backupPath);
        }
        catch (Exception ex)
        {
            _log?.Error($"Cannot save backup entries for id {containerId} to {backupPath}", ex);
            return;
        } 
        _log?.Info($"Entries ({entries.Count} items) saved at {backupPath}");
    }

    public List<ReversionEntry> LoadEntries(ReversionContainer container)
    {
        List<ReversionEntry> entriesList;

        try
        {
            // Any read or parse error returns null instead of throwing.
            entriesList = SerializationHelper
                .JsonDeserializeFromFile<List<ReversionEntry>>(container.BackupPath);
        }
        catch (Exception ex)
        {
            _log?.Error($"Cannot load backup entries for id {container.ID} from {container.BackupPath}", ex);
            return null;
        }

        return entriesList;
    }

    public void UpdateBackup(ReversionContainer container, List<ReversionEntry> entries)
    {
        try
        {
            var backupList = LoadBackups();
            if (backupList == null)
            {
                _log?.Error("Backups cannot be loaded and therefore not updated.");
                return;
            }

            // Entries are rewritten before the container is looked up, so they stay saved even
            // when the lookup below fails.
            if (entries != null) SaveEntries(container.ID, container.BackupPath, entries);

            // Single throws InvalidOperationException both when no container has this ID and when
            // several do, and both cases reach the second catch.
            var containerItem = backupList.Single(x => x.ID == container.ID);
            // The stored item is replaced by the passed instance, so its current flags and
            // progress are written as they stand.
            backupList[backupList.IndexOf(containerItem)] = container;

            SaveBackups(backupList);
            _log?.Info($"Backup ({container.ID}) updated");
        }
        catch (ArgumentNullException ex)
        {
            _log?.Error("Backup to be updated cannot be found in backup list", ex);
        }
        catch (InvalidOperationException ex)
        {
            _log?.Error("ID exist multiple times", ex);
        }
        catch (Exception ex)
        {
            _log?.Error($"Backup ({container.ID}) couldn't be updated.", ex);
        }
    }

    public void PatchBackup(Guid guid, UndoAnalytics itemAnalytics)
    {
        try
        {
            var backupList = LoadBackups();
            if (backupList == null)
            {
                _log?.Error("Backups cannot be loaded and therefore not patched.");
                return;
            }

            var containerItem = backupList.Single(x => x.ID == guid);
            var entriesList = LoadEntries(containerItem);
            if (entriesList == null)
            {
                _log?.Error("Cannot patch backup. Container does not exist");
                return;
            }

            // A fully restored entry is dropped from the entries file; the container stays in
            // backup.json even when its last entry goes.
            if (itemAnalytics.IsCompletelyRemoved)
                if (entriesList.Find(x => x.SourceFile == itemAnalytics.Entry.SourceFile) != null)
                {
                    var matchIndex = entriesList.FindIndex(x => x.SourceFile == itemAnalytics.Entry.SourceFile);
                    entriesList.RemoveAt(matchIndex);
                    SaveEntries(containerItem.ID, containerItem.BackupPath, entriesList);
                    return;
                }
            try
            {
                // If no entry matches, FindIndex returns -1 and RemoveAt throws, which the inner
                // catch logs before giving up the patch.
                var matchingEntry = entriesList.Find(x => x.SourceFile == itemAnalytics.Entry.SourceFile);
                var matchIndex = entriesList.FindIndex(x => x.SourceFile == itemAnalytics.Entry.SourceFile);
                entriesList.RemoveAt(matchIndex);
                // Otherwise the entry is kept with only its failed files as references and moved
                // to the end of the list: references A, B and C with B failed become just B.
                matchingEntry.References = itemAnalytics.FailedFiles;
                entriesList.Add(matchingEntry);
                SaveEntries(containerItem.ID, containerItem.BackupPath, entriesList);
            }
            catch (Exception ex)
            {
                _log?.Error($"Backup ({guid}) couldn't be patched: no entry for {itemAnalytics.Entry.SourceFile}.", ex);
                return;
            }
        }
        catch (Exception ex)
        {
            _log?.Error($"Backup ({guid}) couldn't be patched.", ex);
        }
    }

    public void RemoveBackup(ReversionContainer container)
    {
        var backupList = LoadBackups();
        // Only backup.json changes; the entries file at BackupPath stays on disk. A null or
        // unreadable list falls into the warning branch.
        var backup = backupList?.FirstOrDefault(x => x.ID == container.ID);
        if (backup != null) backupList.Remove(backup);
        else
        {
            _log?.Warn("Not able to Remove Backup!");
            return;
        }

        SaveBackups(backupList);
    }

    public List<ReversionContainer> LoadBackups()
    {
        // A missing folder or file yields an empty list, so the first AddBackup can start a new
        // backup.json; only a parse failure returns null.
        var emptyResult = new List<ReversionContainer>();
        if (Directory.Exists(_folderPath))
        {
            var filePath = Path.Combine(_folderPath, "backup.json");
            if (File.Exists(filePath))
            {
                try
                {
                    return SerializationHelper.JsonDeserializeFromFile<List<ReversionContainer>>(filePath);
                }
                catch (Exception ex)
                {
                    _log?.Error("Cannot load Backup from " + filePath, ex);
                    return null;
                }
            }

            else
            {
                _log?.Error("Load Backups from JSON failed - File (" + filePath + ") does not exist)");
            }
        }
        else
        {
            _log?.Error("Load Backups from JSON failed - Directory ( " + _folderPath + ") does not exist)");
        }

        return emptyResult;
    }

    public void RestoreBackup(ReversionContainer container)
    {
        // A null result from LoadEntries still reaches Execute, where ReverseChanges throws and
        // the run ends through Failed.
        var entries = LoadEntries(container);
        container.IsUndoing = true;
        // Removing before adding keeps a single subscription across repeated calls; EntryFinished
        // is detached so a one-entry backup also ends with Finished.
        _revWorker.Finished -= ReversionFinished;
        _revWorker.Finished += ReversionFinished;
        _revWorker.EntryFinished -= ReversionEntryFinished;
        _revWorker.Execute(entries);
    }

    public void RestoreBackupEntry(ReversionEntry entry)
    {
        _revWorker.Finished -= ReversionFinished;
        _revWorker.EntryFinished -= ReversionEntryFinished;
        // Only EntryFinished stays attached here, so the one-entry run's UndoAnalytics result
        // comes back through ReversionEntryFinished.
        _revWorker.EntryFinished += ReversionEntryFinished;
        _revWorker.Execute(new List<ReversionEntry> {entry});
    }

    public void CancelRestore()
    {
        // Skips runs that have already ended or been cancelled; IsCancelled is reset only when the
        // worker starts a new run.
        if (_revWorker is {IsActive: true, IsCancelled: false})
            _revWorker.Cancel();
    }

    private void ReversionFinished()
    {
        Finished?.Invoke();
        ForwardFinishedEvent?.Invoke();
    }

    private void ReversionEntryFinished(UndoAnalytics analytics)
    {
        EntryFinished?.Invoke(analytics);
        ForwardEntryFinishedEvent?.Invoke(analytics);
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AbLog.Commons.Interfaces;
using FusionGlobal.Models;
using FusionHardlink;
using FusionMonitoring.Helper;
using FusionMonitoring.Model;
using FusionMonitoring.Services;

namespace FusionMonitoring;

/// <summary>
/// AutoScan: a baseline scan hashes the job folders into the monitor database and reports their
/// duplicates, then one FileSystemWatcher per job keeps the database current and reports each
/// change that makes a new duplicate. Events are raised on a worker thread.
/// </summary>
public class MonitorController
{
    public event Action<int, object> BaselineScanProgressUpdated;
    public event Action<IEnumerable<DuplicateResults>> BaselineScanFinished;
    public event Action BaselineScanCancelled;
    /// <summary>
    /// A watched file became a duplicate; ChangeDetectedFileName names it.
    /// </summary>
    public event Action<DuplicateResults> DuplicatesDetected;

    private readonly StorageService _storageService;
    private readonly IHardlinkDetector _hardlinkDetector;
    private readonly List<FileSystemWatcher> _watchers = new();
    // One database user at a time: a baseline scan or one watcher event.
    private readonly SemaphoreSlim _gate = new(1, 1);
    private CancellationTokenSource _cancellation;
    private IAbLog _log;
    private List<FileMonitorJob> _jobs = new();
    private FusionConfiguration _config;

    public MonitorController(StorageService.Factory storageServiceFactory, IHardlinkDetector hardlinkDetector)
    {
        _storageService = storageServiceFactory(StringConstants.AutoScanDatabaseFileName);
        _hardlinkDetector = hardlinkDetector;
    }

    /// <summary>
    /// Stops the earlier run, then scans the jobs in the background and watches them afterwards.
    /// </summary>
    public void StartScan(IAbLog log, IEnumerable<FileMonitorJob> jobs, FusionConfiguration config)
    {
        Stop();
        _log = log;
        _jobs = jobs.ToList();
        _config = config;
        var cancellation = _cancellation = new CancellationTokenSource();
        var jobList = _jobs;
        Task.Run(() => RunBaselineScanAsync(jobList, config, cancellation.Token));
    }

    /// <summary>
    /// Scans the jobs of the last StartScan again, so the database matches the folders.
    /// </summary>
    public void Synchronize() => StartScan(_log, _jobs, _config);

    /// <summary>
    /// Cancels a running baseline scan and stops watching.
    /// </summary>
    public void Stop()
    {
        lock (_watchers)
        {
            _cancellation?.Cancel();
            _watchers.ForEach(watcher => watcher.Dispose());
            _watchers.Clear();
        }
    }

    private async Task RunBaselineScanAsync(List<FileMonitorJob> jobs, FusionConfiguration config, CancellationToken token)
    {
        await _gate.WaitAsync();
        try
        {
            var results = new List<DuplicateResults>();
            jobs = jobs.Where(job => Directory.Exists(job.Path)).ToList();
            for (var i = 0; i < jobs.Count; i++)
            {
                if (token.IsCancellationRequested) break;

                var job = jobs[i];
                var files = new DirectoryInfo(job.Path)
                    .EnumerateFiles("*", new EnumerationOptions { RecurseSubdirectories = job.IncludeSubDirectory })
                    .Where(file => file.Length > config.UserConfig.MinSizeThreshold)
                    .Select(file => new FileMetaData(file, file.DirectoryName) { MonitorPath = job.Path })
                    .ToList();
                var hashed = FileHashHelper.ComputeHashes(files, config.UserConfig.Algorithm);
                if (!hashed.IsEmpty)
                    await _storageService.AddBulkAsync(hashed.Values);

                var duplicates = await _storageService.FindDuplicatesInFolderAsync(job.Path) ?? new List<AutoScanDuplicate>();
                results.Add(ToResults(job.Path, duplicates, null));
                BaselineScanProgressUpdated?.Invoke((i + 1) * 100 / jobs.Count, job);
            }

            if (StartWatchers(jobs, config, token))
                BaselineScanFinished?.Invoke(results);
            else
                BaselineScanCancelled?.Invoke();
        }
        catch (Exception ex)
        {
            _log?.Error("AutoScan baseline scan failed", ex);
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>
    /// Returns false, and watches nothing, when the run was cancelled.
    /// </summary>
    private bool StartWatchers(List<FileMonitorJob> jobs, FusionConfiguration config, CancellationToken token)
    {
        lock (_watchers)
        {
            if (token.IsCancellationRequested) return false;
            foreach (var job in jobs)
            {
                var watcher = new FileSystemWatcher(job.Path) { IncludeSubdirectories = job.IncludeSubDirectory };
                FileSystemEventHandler onChange = (_, e) => OnFileSystemChanged(ToMonitorArgs(e, job.Path, null), config);
                watcher.Created += onChange;
                watcher.Changed += onChange;
                watcher.Deleted += onChange;
                watcher.Renamed += (_, e) => OnFileSystemChanged(ToMonitorArgs(e, job.Path, Path.GetFileName(e.OldFullPath)), config);
                watcher.EnableRaisingEvents = true;
                _watchers.Add(watcher);
            }
            return true;
        }
    }

    private static MonitorFileSystemEventArgs ToMonitorArgs(FileSystemEventArgs e, string monitorPath, string oldFileName) =>
        new(e.ChangeType, Path.GetDirectoryName(e.FullPath), Path.GetFileName(e.FullPath), monitorPath, oldFileName);

    /// <summary>
    /// Keeps the database in step with one change and reports the duplicates of a new or changed
    /// file. A file whose stored hash is unchanged reports nothing, so repeated Changed events for
    /// one write stay quiet.
    /// </summary>
    private async void OnFileSystemChanged(MonitorFileSystemEventArgs e, FusionConfiguration config)
    {
        await _gate.WaitAsync();
        try
        {
            var folder = Path.GetDirectoryName(e.FullPath) + Path.DirectorySeparatorChar;
            if (e.ChangeType == WatcherChangeTypes.Deleted)
            {
                _storageService.Delete(e.Name, folder);
                return;
            }

            if (!File.Exists(e.FullPath) || new FileInfo(e.FullPath).Length <= config.UserConfig.MinSizeThreshold) return;
            var metaData = new FileMetaData(e.FullPath, folder, config.UserConfig.Algorithm) { MonitorPath = e.MonitorPath };
            if (metaData.Hash == null) return;
            if (e.ChangeType == WatcherChangeTypes.Renamed)
                _storageService.Delete(e.OldFileName, folder);
            if (_storageService.GetFilesFromFolder(folder)?.Find(file => file.Name == metaData.Name)?.Hash == metaData.Hash) return;

            await _storageService.AddOrUpdateAsync(metaData);
            var duplicates = await _storageService.FindDuplicatesAsync(e.MonitorPath, metaData.Hash, metaData.RealSize, metaData.AccessRightsHash);
            var results = ToResults(e.MonitorPath, duplicates?.Select(AutoScanDuplicate.FromFileMetaData) ?? [], e.Name);
            if (results.DuplicateBlocks.Count > 0)
                DuplicatesDetected?.Invoke(results);
        }
        catch (Exception ex)
        {
            _log?.Error($"AutoScan could not handle the change of {e.FullPath}", ex);
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>
    /// Leaves out blacklisted files (same name, folder and hash) and, as the replace run skips them,
    /// the later files of a group that are already hard links; then makes one block for each group
    /// of two or more files with the same content.
    /// </summary>
    private DuplicateResults ToResults(string monitorPath, IEnumerable<AutoScanDuplicate> duplicates, string changedFileName)
    {
        var groups = duplicates
            .Where(duplicate => _storageService.GetBlacklistFile(duplicate.Name, duplicate.Path)?.Hash != duplicate.Hash)
            .GroupBy(duplicate => (duplicate.Size, duplicate.Hash, duplicate.AccessRightsHash))
            .Select(group => group.Take(1).Concat(group.Skip(1).Where(duplicate => !_hardlinkDetector.IsHardlink(duplicate.FilePath))).ToList())
            .Where(group => group.Count > 1)
            .ToList();
        return new DuplicateResults
        {
            MonitorPath = monitorPath,
            ChangeDetectedFileName = changedFileName,
            DuplicateList = groups.SelectMany(group => group).ToList(),
            DuplicateBlocks = groups.Select(group => new DuplicateBlock
            {
                BlockName = group[0].Name,
                Duplicates = group.ToArray<Duplicate>(),
                DuplicateCount = group.Count,
                AllocatedSpace = long.Parse(group[0].Size) * group.Count,
                IsSelected = true,
            }).ToList(),
        };
    }
}

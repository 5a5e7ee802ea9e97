/*
 * Scans drives or folders on a BackgroundWorker thread and hands back, per drive, the files that
 * pass a chain of filters, sorted by size ascending. Execute starts the worker, ScanSource picks a
 * computer, drive or folder scan from config.ScanLocation, and each scan lists entries per source,
 * then narrows them by size threshold, blacklist, reparse/system and hidden attributes, network
 * share lists and file-type filters. Between steps it checks for cancellation and reports a
 * percentage. WorkerFinished raises the cancel delegate or the finished delegate with the result.
 * The configuration object is shared with the caller and mutated here: computer scans overwrite
 * Sources and ScanLocation, and default-library scans fill Sources when it is null.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace FusionScanner.AsyncWorker
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using FusionGlobal;
    using FusionGlobal.Enums;
    using FusionGlobal.Filter;
    using FusionGlobal.Models;
    using static FusionGlobal.Filter.Blacklists;
    using AbCommons.Models;
    using ZetaLongPaths;
    using AbMft.FileSystemScanner;
    using AbLog.Commons.Interfaces;
    using FusionGlobal.Helper;

    /// <summary>
    /// One instance wraps one BackgroundWorker whose handlers are wired once in the constructor, so
    /// Execute may only be called again after the previous run has completed, since RunWorkerAsync
    /// throws while the worker is busy.
    /// </summary>
    internal class AsyncScanWorker
    {
        /// <summary>
        /// Shared with the caller by reference; ScanComputer and the DefaultLibrary branch write
        /// Sources back into it, so the caller sees the sources actually scanned.
        /// </summary>
        private readonly FusionConfiguration config;
        private readonly IAbLog log;
        private readonly BackgroundWorker worker;
        /// <summary>
        /// Supplies, for a network drive root, a list of full paths that are removed from that
        /// drive's results after the attribute filters.
        /// </summary>
        private readonly NetworkDriveHelper networkDriveHelper;
        /// <summary>
        /// Reported before the per-source loop in computer and folder scans only. Later reports
        /// start from zero parts, so the bar can fall back: with 4 sources and 5 steps each, the
        /// first step reports 1/20 = 5%.
        /// </summary>
        private const int InitializationProgress = 10;


        public delegate void ScanFinishedEvent(Dictionary<DriveInfo, List<FileEntry>> driveCandidates, ScanAnalytics analytics);

        public delegate void ScanProgressEvent(int progress, ScanAnalytics analytics);

        public delegate void ScanCancelEvent(ScanAnalytics analytics);

        /// <summary>
        /// May stay null; ReportProgress invokes it with a null check.
        /// </summary>
        public ScanProgressEvent ProgressUpdateEvent;

        /// <summary>
        /// Must be set before a run that can be cancelled or fail, because WorkerFinished invokes
        /// it without a null check.
        /// </summary>
        public ScanCancelEvent ProcessCancelEvent;

        /// <summary>
        /// Must be set before Execute; WorkerFinished invokes it without a null check. Its
        /// dictionary is null when ScanSource matched no ScanLocation case.
        /// </summary>
        public ScanFinishedEvent DuplicateScanFinishedEvent;

        /// <summary>
        /// is true when scanworker is active
        /// </summary>
        public bool IsActive => worker.IsBusy;

        /// <summary>
        /// is true when worker task is cancelled
        /// </summary>
        public bool IsCanceled { get; set; }

        /// <summary>
        /// Analytics from current process
        /// </summary>
        public ScanAnalytics Analytics { get; set; }

        /// <summary>
        /// BackgroundWorker raises ProgressChanged and RunWorkerCompleted on the synchronization
        /// context of the thread that called RunWorkerAsync, so when Execute is called from a UI
        /// thread the three public delegates run there, while the scan methods run on a pool
        /// thread.
        /// </summary>
        public AsyncScanWorker(FusionConfiguration configuration, ScanAnalytics analytics, IAbLog log, AppInformation appInfo)
        {
            this.log = log;
            Analytics = analytics;
            config = configuration;
            networkDriveHelper = new NetworkDriveHelper(appInfo, log, "");

            worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            worker.DoWork += ScanSource;
            worker.ProgressChanged += ReportProgress;
            worker.RunWorkerCompleted += WorkerFinished;
        }

        /// <summary>
        /// event handler for finished task
        /// </summary>
        private void WorkerFinished(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled || e.Error != null)
            {
                // The return below is required, because reading e.Result on a cancelled or failed
                // run throws. A failed run ends like a cancelled one.
                if (e.Error != null)
                {
                    log.Error("Scan failed", e.Error);
                }

                IsCanceled = true;
                // Set Process canceled and fire event for UI update
                Analytics.ProcessCanceled = true;
                ProcessCancelEvent(Analytics);

                return;
            }

            // A cancelled run never gets here, so any partial results gathered before the cancel
            // are discarded rather than delivered.
            DuplicateScanFinishedEvent((Dictionary<DriveInfo, List<FileEntry>>)e.Result, Analytics);
        }

        /// <summary>
        /// event handler for progress report
        /// </summary>
        private void ReportProgress(object sender, ProgressChangedEventArgs e)
        {
            // Called once per worker.ReportProgress, so the log gets a line for every filter step
            // of every source.
            log.Debug(e.ProgressPercentage + " %");
            ProgressUpdateEvent?.Invoke(e.ProgressPercentage, Analytics);
        }

        /// <summary>
        /// Scan process for all scan modes that run in background worker thread
        /// </summary>
        private void ScanSource(object sender, DoWorkEventArgs e)
        {
            // Whatever is assigned to e.Result becomes RunWorkerCompleted's Result; the default
            // case leaves it null.
            switch (config.ScanLocation)
            {
                case ScanLocation.Computer: e.Result = ScanComputer(config, e); break;
                case ScanLocation.Drive: e.Result = ScanDrives(config, e); break;
                // A folder scan also takes a drive root, so drives and folders can be mixed.
                case ScanLocation.Folder:
                case ScanLocation.Both: e.Result = ScanFolders(config, e); break;
                // The user's document, music, picture and video folders, unless sources are given.
                case ScanLocation.DefaultLibrary:
                    // Only fills Sources when it is null; Directory.Exists drops folders that are
                    // missing and Distinct removes repeated paths. A caller-supplied empty array
                    // stays empty, and ScanFolders then throws on Sources[0], which ends the run
                    // through the error path.
                    config.Sources ??= new[] { Environment.SpecialFolder.MyDocuments, Environment.SpecialFolder.MyMusic, Environment.SpecialFolder.MyPictures, Environment.SpecialFolder.MyVideos }
                        .Select(Environment.GetFolderPath).Where(Directory.Exists).Distinct().ToArray();
                    e.Result = ScanFolders(config, e); break;
                // No result is set, so the finished delegate later receives null.
                default: break;
            }
        }

        /// <summary>
        /// scanner configuration for computer scan
        /// </summary>
        /// <param name="config"></param>
        private Dictionary<DriveInfo, List<FileEntry>> ScanComputer(FusionConfiguration config, DoWorkEventArgs e)
        {
            log.Info("Scan Computer Process started.");
            // Single lowercase drive letters, which DriveInfo accepts in ScanDrives.
            List<string> ntfsDrives = new List<string>();

            foreach (var drive in NtfsDriveHelper.GetNtfsDrives(log))
            {
                // "C:\" becomes "c".
                ntfsDrives.Add(drive.Name.Substring(0, 1).ToLower());
            }

            config.ScanLocation = ScanLocation.Computer;
            // Replaces whatever sources the caller configured with every NTFS drive found.
            config.Sources = ntfsDrives.ToArray();
            // Throws when no NTFS drive was found; the exception surfaces in WorkerFinished as
            // e.Error and the run is reported as cancelled.
            Analytics.CurrentScanSource = config.Sources[0];

            //Display first progress update
            worker.ReportProgress(InitializationProgress);

            // Reuses the drive pipeline; the 10% report above is the only thing that differs from
            // a direct drive scan.
            return ScanDrives(config, e);
        }

        /// <summary>
        /// scanner configuration for drives scan
        /// </summary>
        /// <param name="config"></param>
        /// <param name="e"></param>
        private Dictionary<DriveInfo, List<FileEntry>> ScanDrives(FusionConfiguration config, DoWorkEventArgs e)
        {
            log.Info("Scan Drive Process started");
            var driveCandidates = new Dictionary<DriveInfo, List<FileEntry>>();

            // Three steps always run (size, blacklist, reparse/system); hidden exclusion and a
            // non-empty filter list each add one. The increments further down mirror these
            // conditions exactly, so the last step of the last source reaches 100%.
            var filterSum = 3;
            if (!config.UserConfig.IncludeHiddenFiles)
            {
                filterSum += 1;
            }

            if (config.UserConfig.Filters != null && config.UserConfig.Filters.Count > 0)
            {
                filterSum += 1;
            }

            // Example: 2 drives, hidden files excluded and filters present gives 5 × 2 = 10 parts,
            // so each completed step adds 10%.
            var progressParts = filterSum * config.Sources.Count();
            double currentProgress = 0;
            double percentage = 0;
            for (var i = 0; i < config.Sources.Count(); i++)
            {
                // Each source must be something DriveInfo accepts, a drive letter or root; other
                // strings throw and fail the whole run.
                var driveInfo = new DriveInfo(config.Sources[i]);
                List<string> networkFiles = null;

                if (driveInfo.DriveType == DriveType.Network)
                {
                    networkFiles = networkDriveHelper.LoadNetworkFiles(config.Sources[i]);
                }

                // Setting e.Cancel makes RunWorkerCompleted report Cancelled; the break skips the
                // remaining sources and the drives already collected are dropped by
                // WorkerFinished.
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }

                Analytics.CurrentScanSource = config.Sources[i];

                int scanStep = i + 1;
                log.Info($"Scanning drive: " + scanStep + "/" + config.Sources.Count());
                log.Info($"Current Drive: {config.Sources[i]}");
                log.Info($"Current DriveType: {driveInfo.DriveType.ToString()}");

                // The whole drive's entry list is materialized before any filtering, so
                // cancellation is only noticed after this read finishes.
                List<FileEntry> allEntries = MftHelper.ScanDriveFileEntries(config.Sources[i]).ToList();
                log.Info($"Total MFT Items: {allEntries.Count}");



                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }

                var cleanedEntries = new List<FileEntry>();
                for (var j = 0; j < allEntries.Count; j++)
                {
                    // Sizes equal to the threshold are dropped. Entries with RealSize 0 get a
                    // second chance when their AllocatedSize is above the threshold. Example with
                    // threshold 1024: RealSize 0 and AllocatedSize 4096 reads the real length; a
                    // length of 500 is then dropped, while a read that throws sets RealSize to
                    // 4096 and keeps the entry.
                    if (allEntries[j].RealSize > config.UserConfig.MinSizeThreshold || (allEntries[j].RealSize == 0 && allEntries[j].AllocatedSize > config.UserConfig.MinSizeThreshold))
                    {
                        FileInfo info = null;

                        if (allEntries[j].RealSize == 0)
                        {
                            try
                            {
                                info = new FileInfo(allEntries[j].FullPath);
                                // Entries are mutated in place and checked again against the
                                // threshold below.
                                allEntries[j].RealSize = info.Length;
                            }
                            catch (Exception)
                            {
                                //If new FileInfo(s.FullPath) AccesPath exception try to set AllocatedSize as filesize
                                allEntries[j].RealSize = allEntries[j].AllocatedSize;
                            }
                        }

                        // Re-tested because RealSize may have just been replaced by the real
                        // length or the allocated size.
                        if (allEntries[j].RealSize > config.UserConfig.MinSizeThreshold)
                        {
                            cleanedEntries.Add(allEntries[j]);
                        }
                    }
                }
                
                allEntries = cleanedEntries;
                currentProgress++;
                percentage = (currentProgress / progressParts) * 100;
                worker.ReportProgress((int)percentage);

                log.Info($"Total MFT Items after  > {config.UserConfig.MinSizeThreshold} filter: {allEntries.Count}");

                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }

                // Blacklist runs after the size step, so fewer entries go through its per-entry
                // path scans.
                allEntries = ApplyBlacklist(allEntries);

                currentProgress++;
                percentage = (currentProgress / progressParts) * 100;
                worker.ReportProgress((int)percentage);

                log.Info($"Total MFT Items after Blacklist Filter: {allEntries.Count}");

                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }

                try
                {
                    // ZlpFileInfo is used so long paths can be read. One entry whose attributes
                    // can't be read throws out of ToList and abandons the whole pass, leaving
                    // allEntries unchanged for the per-entry fallback below.
                    allEntries = allEntries
                            .Where(x => !new ZlpFileInfo(x.FullPath).Attributes
                                .HasFlag(ZetaLongPaths.Native.FileAttributes.ReparsePoint))
                            .Where(x => !new ZlpFileInfo(x.FullPath).Attributes.HasFlag(ZetaLongPaths.Native.FileAttributes.System)).ToList();
                }
                catch (Exception ex)
                {
                    log.Error("Something went wrong. Alternative Filter for ReparsePoints and Systemfiles activated");
                    log.Error(ex.Message);
                    var entryList = new List<FileEntry>();

                    foreach (FileEntry s in allEntries)
                    {
                        ZlpFileInfo info = null;
                        try
                        {
                            info = new ZlpFileInfo(s.FullPath);

                            // Same test as the LINQ pass, but failures are caught per entry, so an
                            // unreadable entry is dropped instead of stopping the filter.
                            if (!info.Attributes.HasFlag(ZetaLongPaths.Native.FileAttributes.ReparsePoint) &&
                                !info.Attributes.HasFlag(ZetaLongPaths.Native.FileAttributes.System))
                            {
                                entryList.Add(s);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                    allEntries = entryList;
                }
                currentProgress++;
                percentage = (currentProgress / progressParts) * 100;
                worker.ReportProgress((int)percentage);

                log.Info($"Total MFT Items after ReparsePoint Filter: {allEntries.Count}");

                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }

                // The progress step inside this block is counted only when hidden files are
                // excluded, matching the extra part added to filterSum.
                if (!config.UserConfig.IncludeHiddenFiles)
                {
                    try
                    {
                        // Unlike the fallback below, this pass uses ZlpFileInfo; the fallback
                        // reads attributes through System.IO.FileInfo.
                        allEntries = allEntries.Where(x => !new ZlpFileInfo(x.FullPath).Attributes.HasFlag(ZetaLongPaths.Native.FileAttributes.Hidden)).ToList();
                        log.Info($"Total MFT Items after hidden filter: {allEntries.Count}");
                    }
                    catch(Exception)
                    {
                        log.Error("Something went wrong. Alternative Filter for Hidden Files activated");
                        var entryList = new List<FileEntry>();

                        foreach (FileEntry s in allEntries)
                        {
                            FileInfo info = null;

                            try
                            {
                                info = new FileInfo(s.FullPath);

                                if (!info.Attributes.HasFlag(FileAttributes.Hidden))
                                {
                                    entryList.Add(s);
                                }
                            }
                            catch (Exception)
                            {
                                // Entries whose attributes cannot be read are dropped.
                            }
                        }

                        allEntries = entryList;
                    }

                    currentProgress++;
                    percentage = (currentProgress / progressParts) * 100;
                    worker.ReportProgress((int)percentage);
                }

                // The network list is only loaded and applied for network drives; a null or empty
                // list removes nothing.
                if (driveInfo.DriveType == DriveType.Network)
                {
                    if (networkFiles != null && networkFiles.Count > 0)
                    {
                        // List.Contains compares with ordinal, case-sensitive string equality, so
                        // only paths written exactly as in the list are removed, and each entry
                        // scans the whole list.
                        allEntries.RemoveAll(x => networkFiles.Contains(x.FullPath));
                    }
                }

                if (config.UserConfig.Filters != null && config.UserConfig.Filters.Count > 0)
                {

                    // A single "All" filter with no extensions means "no file-type filtering"; the
                    // progress step is still counted because filterSum only checked that filters
                    // exist.
                    if (config.UserConfig.Filters.Count == 1 && config.UserConfig.Filters.First().FilterType == FilterType.All && config.UserConfig.Filters.First().FileExtensions.Count() == 0)
                    {
                    } else
                    {
                        allEntries = ApplyFiletypeFilter(allEntries, config.UserConfig.Filters);
                        log.Info($"Total MFT Items after Filetype filter: {allEntries.Count}");
                    }
                    

                    currentProgress++;
                    percentage = (currentProgress / progressParts) * 100;
                    worker.ReportProgress((int)percentage);
                }

                // Each drive's list is stored sorted by RealSize ascending, the order the finished
                // delegate receives.
                driveCandidates.Add(new DriveInfo(config.Sources[i]), allEntries.OrderBy(s => s.RealSize).ToList());
                // Records only sources that finished every step; a cancelled source is not added.
                Analytics.ScannedSources.Add(config.Sources[i]);
            }
            
            return driveCandidates;
        }
        
        /// <summary>
        /// scanner configuration for folders scan
        /// </summary>
        /// <param name="config"></param>
        /// <param name="e"></param>
        private Dictionary<DriveInfo, List<FileEntry>> ScanFolders(FusionConfiguration config, DoWorkEventArgs e)
        {
            log.Info("Scan Folder Process started");
            var driveCandidates = new Dictionary<DriveInfo, List<FileEntry>>();

            // Throws when Sources is empty, which ends the run through the error path.
            Analytics.CurrentScanSource = config.Sources[0];
            //Display first progress update
            worker.ReportProgress(InitializationProgress);

            var filterSum = 3;
            if (!config.UserConfig.IncludeHiddenFiles)
            {
                filterSum += 1;
            }

            if (config.UserConfig.Filters != null && config.UserConfig.Filters.Count > 0)
            {
                filterSum += 1;
            }

            // Counted the same way as in ScanDrives; here the reparse/system step runs first, then
            // size, blacklist, hidden and file-type steps.
            var progressParts = filterSum * config.Sources.Count();
            double currentProgress = 0;
            double percentage;
            for (var i = 0; i < config.Sources.Count(); i++)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }

                Analytics.CurrentScanSource = config.Sources[i];
                // The drive is derived from the folder's root, e.g. "D:\Photos" gives "D:\", so
                // network detection and the network file list apply to the whole share root.
                var currentDrive = new DriveInfo(Path.GetPathRoot(config.Sources[i]));
                List<string> networkFiles = null;

                if (currentDrive.DriveType == DriveType.Network)
                {
                    networkFiles = networkDriveHelper.LoadNetworkFiles(Path.GetPathRoot(config.Sources[i]));
                }

                int scanStep = i + 1;
                var allEntries = MftHelper.ScanFolderFileEntries(config.Sources[i]).ToList();
                log.Info($"Scanning Folder: " + scanStep + "/" + config.Sources.Count());
                log.Info($"Current Folder: {config.Sources[i]}");
                log.Info($"Total MFT Items: {allEntries.Count}");

                try
                {
                    // Uses System.IO.FileInfo rather than ZlpFileInfo; an exception from any entry
                    // leaves allEntries unchanged and falls to the per-entry loop.
                    allEntries = allEntries
                                            .Where(x => !new FileInfo(x.FullPath).Attributes.HasFlag(FileAttributes.ReparsePoint))
                                            .Where(x => !new FileInfo(x.FullPath).Attributes.HasFlag(FileAttributes.System)).ToList();
                }
                catch (Exception ex)
                {
                    log.Error("Something went wrong. Alternative Filter for ReparsePoints and Systemfiles activated");
                    log.Error(ex.Message);
                    // As in the drive scan, entries whose attributes cannot be read are dropped.
                    var entryList = new List<FileEntry>();

                    foreach (FileEntry s in allEntries)
                    {
                        try
                        {
                            var info = new FileInfo(s.FullPath);

                            if (!info.Attributes.HasFlag(FileAttributes.ReparsePoint) &&
                                !info.Attributes.HasFlag(FileAttributes.System))
                            {
                                entryList.Add(s);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                    allEntries = entryList;
                }

                currentProgress++;
                percentage = (currentProgress / progressParts) * 100;
                worker.ReportProgress((int)percentage);

                log.Info($"Total MFT Items after ReparsePoint and system Filter: {allEntries.Count}");

                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }

                // Same size rule as the drive scan: above the threshold, or zero RealSize with
                // AllocatedSize above it, re-checked after reading the length.
                var cleanedEntries = new List<FileEntry>();
                for (var j = 0; j < allEntries.Count; j++)
                {
                    if (allEntries[j].RealSize > config.UserConfig.MinSizeThreshold || (allEntries[j].RealSize == 0 && allEntries[j].AllocatedSize > config.UserConfig.MinSizeThreshold))
                    {
                        FileInfo info = null;

                        if (allEntries[j].RealSize == 0)
                        {
                            try
                            {
                                info = new FileInfo(allEntries[j].FullPath);
                                allEntries[j].RealSize = info.Length;
                            }
                            catch (Exception)
                            {
                                //If new FileInfo(s.FullPath) AccesPath exception try to set AllocatedSize as filesize
                                allEntries[j].RealSize = allEntries[j].AllocatedSize;
                            }
                        }

                        if (allEntries[j].RealSize > config.UserConfig.MinSizeThreshold)
                        {
                            cleanedEntries.Add(allEntries[j]);
                        }
                    }
                }

                allEntries = cleanedEntries;
                currentProgress++;
                percentage = (currentProgress / progressParts) * 100;
                worker.ReportProgress((int)percentage);

                log.Info($"Total MFT Items after > {config.UserConfig.MinSizeThreshold} filter: {allEntries.Count}");

                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }

                allEntries = ApplyBlacklist(allEntries);

                currentProgress++;
                percentage = (currentProgress / progressParts) * 100;
                worker.ReportProgress((int)percentage);

                log.Info($"Total MFT Items after Blacklist Filter: {allEntries.Count}");

                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }

                if (!config.UserConfig.IncludeHiddenFiles)
                {
                    // This pass has no per-entry fallback; an entry whose attributes can't be read
                    // throws out of the scan and the run ends as failed.
                    allEntries = allEntries.Where(x => !new FileInfo(x.FullPath).Attributes.HasFlag(FileAttributes.Hidden)).ToList();

                    currentProgress++;
                    percentage = (currentProgress / progressParts) * 100;
                    worker.ReportProgress((int)percentage);

                    log.Info($"Total MFT Items after HiddenFiles Filter: {allEntries.Count}");
                }

                // Checked whether or not the hidden step ran, so a cancel is noticed before the
                // network and file-type steps.
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }

                if (currentDrive.DriveType == DriveType.Network)
                {
                    if (networkFiles != null && networkFiles.Count > 0)
                    {
                        allEntries.RemoveAll(x => networkFiles.Contains(x.FullPath));
                    }
                }

                if (config.UserConfig.Filters != null && config.UserConfig.Filters.Count > 0)
                {
                    if (config.UserConfig.Filters.Count == 1 && config.UserConfig.Filters.First().FilterType == FilterType.All && config.UserConfig.Filters.First().FileExtensions.Count() == 0)
                    {
                    } else
                    {
                        allEntries = ApplyFiletypeFilter(allEntries, config.UserConfig.Filters);
                        log.Info($"Total MFT Items after Filetype filter: {allEntries.Count}");
                    }                  

                    currentProgress++;
                    percentage = (currentProgress / progressParts) * 100;
                    worker.ReportProgress((int)percentage);
                }

                // Folders are grouped by drive name, so "D:\Photos" followed by "D:\Music" yields
                // one "D:\" entry holding both lists.
                if (driveCandidates != null && driveCandidates.Keys.Any(x => x.Name == currentDrive.Name))
                {
                    // TryGetValue returns the stored list itself, so the AddRange below changes
                    // the dictionary entry in place. The merged list is sorted again, as the
                    // comparison expects size order.
                    driveCandidates.TryGetValue(driveCandidates.Keys.Single(x => x.Name == currentDrive.Name), out var masterEntries);

                    // Entries are appended without removing duplicates, so overlapping folders
                    // such as "D:\Photos" and "D:\Photos\2020" contribute the same files twice.
                    masterEntries.AddRange(allEntries);
                    masterEntries.Sort((a, b) => a.RealSize.CompareTo(b.RealSize));
                }
                else
                {
                    // The first folder on a drive creates the entry; later folders on the same
                    // drive are found by Name above.
                    driveCandidates.Add(new DriveInfo(config.Sources[i]), allEntries.OrderBy(s => s.RealSize).ToList());
                }



                Analytics.ScannedSources.Add(config.Sources[i]);
            }
            

            return driveCandidates;
        }

        /// <summary>
        /// start process
        /// </summary>
        public void Execute()
        {
             // Throws InvalidOperationException if a run is still in progress.
             worker.RunWorkerAsync();
        }

        /// <summary>
        /// cancel process
        /// </summary>
        public void Cancel()
        {
            // Only raises CancellationPending; the scan stops at its next check, so an entry read
            // or filter pass already under way runs to the end first.
            worker.CancelAsync();
        }

        /// <summary>
        /// applies blacklist for files and folders
        /// </summary>
        private List<FileEntry> ApplyBlacklist(List<FileEntry> allEntries)
        {
            // Checks run in order and the first match drops the entry: "$" names, built-in Windows
            // and other blacklists, the user's blacklist, then the media-only rule.
            var entryList = new List<FileEntry>();

            foreach (var entry in allEntries)
            {
                // Skips names starting with "$", as NTFS metadata files do.
                if (entry.Name.StartsWith("$"))
                {
                    continue;
                }

                if (IsBlacklistItem(entry.FullPath, WINDOWS_FOLDER_BLACKLIST))
                {
                    continue;
                }

                if (IsBlacklistItem(entry.FullPath, OTHER_BLACKLIST))
                {
                    continue;
                }

                // A null or empty user blacklist skips this check rather than matching nothing.
                if (config.UserConfig != null && config.UserConfig.Blacklist != null && config.UserConfig.Blacklist.Count > 0 && IsBlacklistItem(entry.FullPath, config.UserConfig.Blacklist.ToArray()))
                {
                    continue;
                }

                // When set, only entries whose path ends in an audio/video or image extension from
                // FilterList survive.
                if (config.UserConfig.OnlyMediaFiles)
                {
                    List<string> mediaExtensions = new List<string>();
                    mediaExtensions.AddRange(FilterList.AUDIOS_VIDEOS);
                    mediaExtensions.AddRange(FilterList.IMAGES);

                    if (IsNotMediaItem(entry.FullPath, mediaExtensions))
                    {
                        continue;
                    }
                }

                entryList.Add(entry);
            }

            return entryList;
        }

        /// <summary>
        /// checks if file is located in standard folders like Windows or Update data
        /// </summary>
        private bool IsBlacklistItem(string path, string[] blacklist)
        {
            foreach (var b in blacklist)
            {
                // Both tests ignore case, and the second finds the blacklist text anywhere in the
                // path, so matches are not tied to folder boundaries: "temp" also matches
                // "C:\Users\Public\Templates\a.doc".
                if (path.StartsWith(b, StringComparison.OrdinalIgnoreCase) || path.ToLower().Contains(b.ToLower()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true, meaning "drop", unless some extension matches the path's ending; an empty
        /// extension list drops everything.
        /// </summary>
        private bool IsNotMediaItem(string path, List<string> mediaExtensions)
        {
            foreach (var extension in mediaExtensions)
            {
                if (path.EndsWith("." + extension, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            return true;
        }

        private bool IsFilterItem(string path, string[] extensions)
        {
            foreach (var extension in extensions)
            {
                // The dot is added, so "c" matches "main.c" but not "x.doc".
                if (path.EndsWith("." + extension, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only when file types are filtered: checked extensions of all selected filters are pooled
        /// regardless of FilterType. An entry is kept if any of them matches, and an empty pool
        /// keeps nothing.
        /// </summary>
        private List<FileEntry> ApplyFiletypeFilter(List<FileEntry> allEntries, List<FileFilter> filters)
        {
            // Returns the input list itself unchanged when file types are not filtered, even
            // though filters exist.
            if (!config.UserConfig.IsFileTypeFiltered)
            {
                return allEntries;
            }

            var entryList = new List<FileEntry>();
            var checkedExtensions = new List<string>();
            foreach (FileFilter fileFilter in filters.Where(x => x.IsSelected))
            {
                // Unchecked extensions and unselected filters add nothing; an extension checked in
                // two filters appears twice, which does not change the outcome.
                checkedExtensions.AddRange(fileFilter.FileExtensions.Where(x => x.IsChecked).Select(x => x.ExtensionName));
            }

            for (int i = 0; i < allEntries.Count; i++)
            {
                // An entry is kept as soon as any pooled extension ends its path, so each entry
                // needs at most one match.
                if (IsFilterItem(allEntries[i].FullPath, checkedExtensions.ToArray()))
                {
                    entryList.Add(allEntries[i]);
                }
            }

            return entryList;
        }
    }
}

/*
 * Runs a duplicate-candidate scan on a BackgroundWorker. Execute starts ScanSource on a pool
 * thread, which, by the configured ScanLocation, scans every NTFS drive, the chosen drives or the
 * chosen folders through MftHelper. Each source's entries pass a chain of filters (minimum size,
 * blacklists, reparse-point and system attributes, optionally hidden and non-media files, and
 * known network paths) and land in a dictionary keyed by DriveInfo, each list sorted ascending by
 * RealSize. Progress and completion return through the worker's events to the public delegate
 * fields. Cancel only raises a flag that the scan polls between stages, and the shared
 * FusionConfiguration and Analytics objects are written during the scan.
 */
using AbLog.Commons.Interfaces;
using AbMft.FileSystemScanner;
using FusionGlobal.Enums;
using FusionGlobal.Filter;
using FusionGlobal.Helper;
using FusionGlobal.Models;
using FusionHardlink;
using FusionScanner.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using ZetaLongPaths;

namespace FusionScanner.AsyncWorker
{
    public enum ScanType
    {
        Drive,
        Folder
    }

    class AsyncScanWorker
    {
        #region[CONST]

        public delegate void ScanCancelEvent(Analytics analytics);
        /// <summary>
        /// Receives the per-drive candidate lists, each sorted ascending by RealSize; in folder
        /// scans, folders on the same drive arrive merged into one list.
        /// </summary>
        public delegate void ScanFinishedEvent(Dictionary<DriveInfo, List<FileEntry>> driveCandidates, Analytics analytics);
        public delegate void ScanProgressEvent(int progress, Analytics analytics);

        /// <summary>
        /// Chunk length used by SplitList; a chunk grows past it so that files of equal size stay
        /// in one chunk.
        /// </summary>
        private const int SPLITLIST_INDEX_COUNT = 1000;

        #endregion

        #region[FIELDS]

        private FusionConfiguration config;

        private AbLog.Commons.Interfaces.IAbLog log;

        private MftHelper mftScanner;

        private HardlinkWrapper hlWrapper;

        /// <summary>
        /// One worker serves every run and its handlers are attached once in the constructor;
        /// RunWorkerAsync throws InvalidOperationException if Execute is called again while
        /// IsActive is true.
        /// </summary>
        private BackgroundWorker worker;

        /// <summary>
        /// For a network drive root, supplies a list of full paths that are removed from that
        /// source's candidates.
        /// </summary>
        private NetworkDriveHelper ntHelper;

        private List<object> uniqueSizeCandidates;

        /// <summary>
        /// Called only when set: with 10 at the start of computer and folder scans, then with (i +
        /// 1) / n * 100 after each finished source.
        /// </summary>
        public ScanProgressEvent ProgressUpdateEvent;

        /// <summary>
        /// Invoked without a null check when a run ends cancelled or with an exception.
        /// </summary>
        public ScanCancelEvent ProcessCancelEvent;

        public ScanFinishedEvent DuplicateScanFinishedEvent;

        #endregion

        #region[PROPERTIES]

        /// <summary>
        /// Shared with the caller and written from the worker thread during a scan:
        /// CurrentScanSource, ScannedSources and ScanCanceled.
        /// </summary>
        public Analytics Analytics { get; set; }

        public bool IsActive
        {
            get
            {
                return worker.IsBusy;
            }
        }

        /// <summary>
        /// Set to true by WorkerFinished when a run ends cancelled or with an error.
        /// </summary>
        public bool IsCanceled { get; set; }

        #endregion

        #region[CONSTRUCTOR]

        /// <summary>
        /// Copies SafeScan from the user config into the shared Analytics and wires the worker.
        /// WorkerReportsProgress must stay true, or every ReportProgress call in the scans throws
        /// InvalidOperationException.
        /// </summary>
        public AsyncScanWorker(FusionConfiguration configuration, Analytics analytics, IAbLog log, AbCommons.Models.AppInformation appInfo)
        {
            this.log = log;
            this.Analytics = analytics;
            this.Analytics.SafeScan = configuration.UserConfig.SafeScan;
            this.config = configuration;

            mftScanner = new MftHelper();
            hlWrapper = new HardlinkWrapper(log);
            uniqueSizeCandidates = new List<object>();

            ntHelper = new NetworkDriveHelper(appInfo, log, "");

            worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += ScanSource;
            worker.ProgressChanged += ReportProgress;
            worker.RunWorkerCompleted += this.WorkerFinished;
        }

        #endregion

        #region[METHODS]

        /// <summary>
        /// Raised through the worker's completion event, on the SynchronizationContext captured
        /// when Execute ran (the UI thread when called from one).
        /// </summary>
        private void WorkerFinished(object sender, RunWorkerCompletedEventArgs e)
        {
            // On cancellation or failure no result is read, as reading e.Result would throw; a
            // failed scan ends like a cancelled one. Both events are assumed to have handlers
            // attached.
            if (e.Cancelled || e.Error != null)
            {
                if (e.Error != null)
                {
                    log.Error("Scan failed", e.Error);
                }

                IsCanceled = true;
                Analytics.ScanCanceled = true;
                ProcessCancelEvent(Analytics);
            }
            else
            {
                this.DuplicateScanFinishedEvent((Dictionary<DriveInfo, List<FileEntry>>)e.Result, Analytics);
            }
        }

        /// <summary>
        /// Raised for each worker.ReportProgress call, on the context captured by Execute; logs the
        /// value, then forwards it with the shared Analytics.
        /// </summary>
        private void ReportProgress(object sender, ProgressChangedEventArgs e)
        {
            log.Debug(e.ProgressPercentage + " %");
            if (this.ProgressUpdateEvent != null)
            {
                this.ProgressUpdateEvent(e.ProgressPercentage, Analytics);
            }

        }

        /// <summary>
        /// Entry point on the worker thread; the returned dictionary becomes e.Result. A
        /// ScanLocation matching no case leaves Result null, and WorkerFinished passes that on as
        /// the finished result.
        /// </summary>
        private void ScanSource(object sender, DoWorkEventArgs e)
        {
            switch (this.config.ScanLocation)
            {
                case ScanLocation.ScanComputer:
                    e.Result = ScanComputer(this.config, e);
                    break;
                case ScanLocation.ScanDrive:
                    e.Result = this.ScanDrives(this.config, e);
                    break;
                case ScanLocation.ScanFolder:
                    e.Result = this.ScanFolders(this.config, e);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Rewrites the shared configuration so that every NTFS drive is a source, then hands off
        /// to ScanDrives.
        /// </summary>
        private Dictionary<DriveInfo, List<FileEntry>> ScanComputer(FusionConfiguration config, DoWorkEventArgs e)
        {
            log.Info("Scan Compuer Process started.");
            List<string> drives = new List<string>();

            var d = NtfsDriveHelper.getNtfsDrives(log);
            foreach (var item in d)
            {
                // Keeps only the lowercase drive letter. For example, a drive named C:\ becomes
                // "c", which DriveInfo accepts as a drive name.
                drives.Add(item.Name.Substring(0, 1).ToLower());
            }

            this.config.ScanLocation = ScanLocation.ScanComputer;
            this.config.Sources = drives.ToArray();
            // If no NTFS drive is found, Sources[0] throws; the worker reports that as e.Error,
            // and WorkerFinished treats it as a cancel.
            this.Analytics.CurrentScanSource = this.config.Sources[0];
            worker.ReportProgress(10);
            return this.ScanDrives(this.config, e);            
        }

        /// <summary>
        /// Handles sources in order and adds one entry per completed drive. Each cancellation check
        /// sets e.Cancel and breaks, so WorkerFinished never reads the partly filled dictionary.
        /// </summary>
        private Dictionary<DriveInfo, List<FileEntry>> ScanDrives(FusionConfiguration config, DoWorkEventArgs e)
        {
            log.Info("Scan Drive Process started");
            Dictionary<DriveInfo, List<FileEntry>> candidates = new Dictionary<DriveInfo, List<FileEntry>>();
            for (int i = 0; i < config.Sources.Count(); i++)
            {
                DriveInfo dInfo = new DriveInfo(config.Sources[i]);

                List<string> networkFiles = null;
                // The exclusion list is loaded before the MFT scan but applied only as the last
                // filter.
                if (dInfo.DriveType == DriveType.Network)
                {
                    networkFiles = ntHelper.LoadNetworkFiles(config.Sources[i]);
                }

                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
                this.Analytics.CurrentScanSource = config.Sources[i];

                int count = i + 1;
                log.Info("Scanning drive: " + count + "/" + config.Sources.Count());
                log.Info("Current Drive: " + config.Sources[i]);
                log.Info("Current DriveType: " + dInfo.DriveType);

                // The MFT read itself cannot be interrupted; a cancel request is noticed only at
                // the next check.
                var allEntries = this.mftScanner.ScanDriveFileEntries(config.Sources[i]);
                log.Info("Total MFT Items: " + allEntries.Count);
                
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
                var filteredAllEntries = new List<FileEntry>();
                for (int f = 0; f < allEntries.Count; f++)
                {
                    // An entry passes if RealSize exceeds MinSizeThreshold, or if RealSize is 0
                    // and AllocatedSize exceeds it. With a threshold of 1024, an entry with
                    // RealSize 0 and AllocatedSize 4096 passes; RealSize then becomes the file's
                    // length, or 4096 if FileInfo throws. The entry stays even if the measured
                    // length is not above the threshold.
                    if (allEntries[f].RealSize > config.UserConfig.MinSizeThreshold || (allEntries[f].RealSize == 0 && allEntries[f].AllocatedSize > config.UserConfig.MinSizeThreshold))
                    {
                        FileInfo previewInfo = null;
                        if (allEntries[f].RealSize == 0)
                        {
                            try
                            {
                                previewInfo = new FileInfo(allEntries[f].FullPath);
                                allEntries[f].RealSize = previewInfo.Length;
                            }
                            catch (Exception)
                            {

                                allEntries[f].RealSize = allEntries[f].AllocatedSize;
                            }                            
                        }
                        filteredAllEntries.Add(allEntries[f]);
                    }
                }
                allEntries = filteredAllEntries;

                log.Info("Total MFT Items > " + config.UserConfig.MinSizeThreshold + ": " + allEntries.Count);
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }

                allEntries = applyBlacklist(allEntries);
                log.Info("Total MFT Items (Blacklist Filter): " + allEntries.Count);

                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
                try
                {
                    // One exception from any entry aborts the whole LINQ query. The fallback below
                    // then repeats the test per file and drops only entries whose attributes
                    // cannot be read. The query opens each entry twice, once per attribute.
                    allEntries = allEntries.Where(x => !new ZlpFileInfo(x.FullPath).Attributes.HasFlag(ZetaLongPaths.Native.FileAttributes.ReparsePoint) &&
                                                                 !new ZlpFileInfo(x.FullPath).Attributes.HasFlag(ZetaLongPaths.Native.FileAttributes.System)).ToList();
                }
                catch (Exception ex)
                {
                    log.Error("Something went wrong. Alternative Filter for ReparsePoints and Systemfiles activated");
                    log.Error(ex.Message);

                    var list = new List<FileEntry>();
                    foreach (var file in allEntries)
                    {
                        ZlpFileInfo zlpFile = null;
                        try
                        {
                            zlpFile = new ZlpFileInfo(file.FullPath);
                            if (!zlpFile.Attributes.HasFlag(ZetaLongPaths.Native.FileAttributes.ReparsePoint) &&
                                !zlpFile.Attributes.HasFlag(ZetaLongPaths.Native.FileAttributes.System))
                            {
                                list.Add(file);
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                    allEntries = list;
                }

                
                log.Info("Total MFT Items (ReparsePoint Filter): " + allEntries.Count);

                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
                if (!config.UserConfig.IncludeHiddenFiles)
                {
                    try
                    {
                        // If the long-path query throws, the fallback below uses
                        // System.IO.FileInfo, skipping files whose attributes cannot be read.
                        allEntries = allEntries.Where(x => !new ZlpFileInfo(x.FullPath).Attributes.HasFlag(ZetaLongPaths.Native.FileAttributes.Hidden)).ToList();
                    }
                    catch (Exception)
                    {
                        log.Error("Something went wrong. Alternative Filter for Hidden Files activated");
                        var list = new List<FileEntry>();
                        foreach (var file in allEntries)
                        {
                            FileInfo info = null;
                            try
                            {
                                info = new FileInfo(file.FullPath);
                                if (!info.Attributes.HasFlag(FileAttributes.Hidden))
                                {
                                    list.Add(file);
                                }
                            }
                            catch (Exception)
                            {

                            }
                        }
                        allEntries = list;

                    }

                }                

                if (config.UserConfig.OnlyMediaFiles)
                {
                    log.Info("Mediafilter selected! Only Media Filter will be scanned");
                    allEntries = applyMediaFilter(allEntries);
                }

                if (dInfo.DriveType == DriveType.Network && networkFiles != null && networkFiles.Count > 0)
                {
                    // List.Contains is a linear search, so this does entries times network-paths
                    // comparisons. Matching is by exact, case-sensitive full path.
                    allEntries.RemoveAll(x => networkFiles.Contains(x.FullPath));
                }

                // OrderBy is a stable sort, so equal sizes keep their filtered order; the
                // ascending order keeps equal-sized files adjacent.
                candidates.Add(new DriveInfo(config.Sources[i]), allEntries.OrderBy(s => s.RealSize).ToList());
                this.Analytics.ScannedSources.Add(config.Sources[i]);
                if (this.ProgressUpdateEvent != null)
                {
                    // Reported only when a progress handler is set. For example, the second of
                    // three sources gives 2/3 * 100 = 66.67, truncated to 66, and the last source
                    // gives 100.
                    double perc = ((double)(i + 1) / (double)config.Sources.Count()) * 100;
                    
                    worker.ReportProgress((int)perc);
                }
            }

            return candidates;
        }

        /// <summary>
        /// Works like ScanDrives, but reads folders through ScanFolderFileEntries and checks
        /// attributes with System.IO.FileInfo. Folders on the same drive are merged into one
        /// size-sorted list.
        /// </summary>
        private Dictionary<DriveInfo, List<FileEntry>> ScanFolders(FusionConfiguration config, DoWorkEventArgs e)
        {
            log.Info("Scan Folder Process started");
            Dictionary<DriveInfo, List<FileEntry>> candidates = new Dictionary<DriveInfo, List<FileEntry>>();
            List<List<FileEntry>> driveCandidates = new List<List<FileEntry>>();
            List<IEnumerable<object>> tempDups = new List<IEnumerable<object>>();
            // Runs before the loop, so an empty Sources throws here; the exception reaches
            // WorkerFinished as e.Error.
            this.Analytics.CurrentScanSource = this.config.Sources[0];
            worker.ReportProgress(10);
            for (int i = 0; i < config.Sources.Count(); i++)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
                this.Analytics.CurrentScanSource = config.Sources[i];
                // The drive comes from the folder's root; for example, a folder under D:\ gives
                // the DriveInfo for D:\. That drive decides network handling and merging.
                DriveInfo currentDrive = new DriveInfo(Path.GetPathRoot(config.Sources[i]));

                List<string> networkFiles = null;
                if (currentDrive.DriveType == DriveType.Network)
                {
                    networkFiles = ntHelper.LoadNetworkFiles(Path.GetPathRoot(config.Sources[i]));
                }

                int count = i + 1;
                var allEntries = this.mftScanner.ScanFolderFileEntries(config.Sources[i]);
                log.Info("Scanning Folder: " + count + "/" + config.Sources.Count());
                log.Info("Current Folder: " + config.Sources[i]);
                log.Info("Total MFT Items: " + allEntries.Count);
                // In folder scans the plain FileInfo is used; as in the drive scan, one exception
                // aborts the query, and the per-file loop below drops only the entries that fail.
                try
                {
                    allEntries = allEntries.Where(x => !new FileInfo(x.FullPath).Attributes.HasFlag(FileAttributes.ReparsePoint)).ToList();
                }
                catch (Exception)
                {
                    var list = new List<FileEntry>();
                    foreach (var file in allEntries)
                    {
                        try
                        {
                            if (!new FileInfo(file.FullPath).Attributes.HasFlag(FileAttributes.ReparsePoint))
                            {
                                list.Add(file);
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                    allEntries = list;
                }

                log.Info("Total MFT Items (ReparsePoint Filter: " + allEntries.Count);
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }

                var filteredAllEntries = new List<FileEntry>();
                for (int f = 0; f < allEntries.Count; f++)
                {
                    if (allEntries[f].RealSize > config.UserConfig.MinSizeThreshold || (allEntries[f].RealSize == 0 && allEntries[f].AllocatedSize > config.UserConfig.MinSizeThreshold))
                    {
                        FileInfo previewInfo = null;
                        if (allEntries[f].RealSize == 0)
                        {
                            try
                            {
                                previewInfo = new FileInfo(allEntries[f].FullPath);
                                allEntries[f].RealSize = previewInfo.Length;
                            }
                            catch (Exception)
                            {

                                allEntries[f].RealSize = allEntries[f].AllocatedSize;
                            }
                        }
                        filteredAllEntries.Add(allEntries[f]);
                    }
                }
                allEntries = filteredAllEntries;

                log.Info("Total MFT Items > " + config.UserConfig.MinSizeThreshold + ": " + allEntries.Count);
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }

                allEntries = applyBlacklist(allEntries);
                log.Info("Total MFT Items (Blacklist Filter): " + allEntries.Count);

                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }

                // This second attribute query has no fallback, and neither does the hidden-file
                // query below. An entry whose attributes cannot be read throws out of the worker
                // and reaches WorkerFinished as e.Error.
                allEntries = allEntries.Where(x => !new FileInfo(x.FullPath).Attributes.HasFlag(FileAttributes.ReparsePoint)
                                                && !new FileInfo(x.FullPath).Attributes.HasFlag(FileAttributes.System)).ToList();
                log.Info("Total MFT Items (ReparsePoint Filter: " + allEntries.Count);
                if (!config.UserConfig.IncludeHiddenFiles)
                {
                    allEntries = allEntries.Where(x => !new FileInfo(x.FullPath).Attributes.HasFlag(FileAttributes.Hidden)).ToList();
                }

                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
                if (config.UserConfig.OnlyMediaFiles)
                {
                    log.Info("Mediafilter selected! Only Media Filter will be scanned");
                    allEntries = applyMediaFilter(allEntries);
                }
                

                if (currentDrive.DriveType == DriveType.Network && networkFiles != null && networkFiles.Count > 0)
                {
                    allEntries.RemoveAll(x => networkFiles.Contains(x.FullPath));
                }

                // In Case of Multiple Folders for the same Drive 
                if (candidates != null &&
                    candidates.Keys.Any(x => x.Name == currentDrive.Name))
                {

                    List<FileEntry> existingEntries = new List<FileEntry>();
                    // TryGetValue replaces the empty list created above with the stored one.
                    // AddRange and Sort change that list in place, so nothing is written back to
                    // the dictionary. The Any check guarantees Single finds a key; Single throws
                    // only if two keys share the drive Name. List.Sort is unstable, so equal sizes
                    // may change order.
                    candidates.TryGetValue(candidates.Keys.Single(x => x.Name == currentDrive.Name), out existingEntries);
                    existingEntries.AddRange(allEntries);
                    existingEntries.Sort((a, b) => a.RealSize.CompareTo(b.RealSize));
                }
                else
                {
                    // Otherwise a new key is added for this folder's drive, holding a stably
                    // sorted copy of the filtered entries.
                    candidates.Add(new DriveInfo(config.Sources[i]), allEntries.OrderBy(s => s.RealSize).ToList());
                }

                driveCandidates.Add(allEntries);
                this.Analytics.ScannedSources.Add(config.Sources[i]);
                if (this.ProgressUpdateEvent != null)
                {
                    double perc = ((double)(i + 1) / (double)config.Sources.Count()) * 100;
                    worker.ReportProgress((int)perc);
                }

            }
            return candidates;
        }

        /// <summary>
        /// Starts ScanSource on a thread-pool thread and returns at once; results arrive through
        /// the delegate fields.
        /// </summary>
        public void Execute()
        {
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Only requests cancellation. The scan stops at its next CancellationPending check and
        /// ends through ProcessCancelEvent.
        /// </summary>
        public void Cancel()
        {
            worker.CancelAsync();
        }

        /// <summary>
        /// Walks from the file's directory up through each parent to the root. Returns true if any
        /// of them carries the ReparsePoint attribute, for example a file under a junctioned
        /// folder.
        /// </summary>
        private bool IsFolderReparsePoint(string fullPath)
        {
            DirectoryInfo info = (new FileInfo(fullPath)).Directory;
            do
            {
                if (info.Attributes.HasFlag(FileAttributes.ReparsePoint))
                {
                    return true;
                }
                info = info.Parent;

            } while (info != null);


            return false;
        }

        /// <summary>
        /// Compares case-insensitively by calling ToUpper on both sides. The Windows folder list
        /// and the user list match as path prefixes; the NTFS system-file list and the other list
        /// match anywhere in the path.
        /// </summary>
        private List<FileEntry> applyBlacklist(List<FileEntry> allEntries)
        {
            List<FileEntry> filteredList = new List<FileEntry>();
            foreach (FileEntry item in allEntries)
            {
                bool keep = true;

                foreach (string s in Blacklists.WINDOWS_FOLDER_BLACKLIST)
                {
                    if (item.FullPath.ToUpper().StartsWith(s.ToUpper()))
                    {
                        keep = false;
                        break;
                    }
                }

                // File or Directory is working with NTFS (i.e: $MFT)
                if (!item.Name.StartsWith("$"))
                {
                    foreach (string s in Blacklists.NTFS_SYSTEMFILES_BLACKLIST)
                    {
                        if (item.FullPath.ToUpper().Contains(s.ToUpper()))
                        {
                            keep = false;
                            break;
                        }
                    }

                    foreach (string s in Blacklists.OTHER_BLACKLIST)
                    {
                        if (item.FullPath.ToUpper().Contains(s.ToUpper()))
                        {
                            keep = false;
                            break;
                        }
                    }

                    // The user list is skipped when UserConfig or its Blacklist is null or empty.
                    if (this.config.UserConfig != null && this.config.UserConfig.Blacklist != null &&
                        this.config.UserConfig.Blacklist.Count > 0)
                    {
                        foreach (string s in this.config.UserConfig.Blacklist)
                        {
                            if (item.FullPath.ToUpper().StartsWith(s.ToUpper()))
                            {
                                keep = false;
                                break;
                            }
                        }
                    }

                    // Reached only for names not starting with "$", so such entries are always
                    // dropped. A keep set to false by the Windows folder list above still excludes
                    // the entry here.
                    if (keep)
                    {
                        filteredList.Add(item);
                    }
                }
            }

            return filteredList;
        }

        /// <summary>
        /// Keeps an entry whose path ends, case-insensitively, with any item of the audio/video,
        /// image or document lists. All three lists are scanned even after a match. Empty input
        /// gives an empty list.
        /// </summary>
        private List<FileEntry> applyMediaFilter(List<FileEntry> allEntries)
        {
            List<FileEntry> filteredList = new List<FileEntry>();
            for (int i = 0; i < allEntries.Count; i++)
            {
                bool add = false;
                foreach (var item in FilterList.AUDIOS_VIDEOS)
                {
                    if (allEntries[i].FullPath.ToUpper().EndsWith(item.ToUpper()))
                    {
                        add = true;
                        break;
                    }
                }
                foreach (var item in FilterList.IMAGES)
                {
                    if (allEntries[i].FullPath.ToUpper().EndsWith(item.ToUpper()))
                    {
                        add = true;
                        break;
                    }
                }
                foreach (var item in FilterList.DOCUMENTS)
                {
                    if (allEntries[i].FullPath.ToUpper().EndsWith(item.ToUpper()))
                    {
                        add = true;
                        break;
                    }
                }

                if (add)
                {
                    filteredList.Add(allEntries[i]);
                }
            }
            return filteredList;
        }

        /// <summary>
        /// Cuts a size-sorted list into chunks of SPLITLIST_INDEX_COUNT, each extended by the
        /// following equal-size entries, so that one size never spans two chunks. An empty list
        /// yields no chunks.
        /// </summary>
        private List<List<FileEntry>> SplitList(List<FileEntry> bigList)
        {
            var tmpCandidatesSplitted = new List<List<FileEntry>>();
            var index = 0;
            FileEntry lastEntry = null;
            var iterationCount = 0;
            while (index < bigList.Count)
            {
                iterationCount++;
                var tmpList = new List<FileEntry>();
                try
                {
                    // GetRange throws ArgumentException once fewer than 1000 entries remain, which
                    // sends the tail to the catch block.
                    tmpList = bigList.GetRange(index, SPLITLIST_INDEX_COUNT);
                    int tmpCount = tmpList.Count();
                    tmpList.AddRange(this.GetSameSizeItems(tmpList.Last(), index, bigList));
                    // If entries 998 to 1003 share a size, 4 items are appended, the chunk holds
                    // 1004 entries, and index moves to 1000 + 4 = 1004.
                    index = index + SPLITLIST_INDEX_COUNT;
                    index = index + tmpList.Count - tmpCount;
                }
                catch (System.ArgumentException) // Last Segment
                {
                    // lastEntry is the previous chunk's last item, so range - 1 is exactly the
                    // remainder. With 2500 entries and no ties: index 2000, lastEntry at 1999,
                    // range 501, GetRange(2000, 500). With fewer than 1000 entries, lastEntry is
                    // null, IndexOf returns -1, and the whole list is taken.
                    var range = bigList.Count - bigList.IndexOf(lastEntry);
                    tmpList = bigList.GetRange(index, range - 1);
                    // Moving index past Count ends the loop after the tail.
                    index = index + SPLITLIST_INDEX_COUNT;
                }
                finally
                {
                    // Adds the chunk whether or not GetRange threw, and remembers its last item
                    // for the tail calculation.
                    tmpCandidatesSplitted.Add(tmpList);
                    if (tmpList.Count > 0)
                    {
                        lastEntry = tmpList.Last();
                    }
                }

            }
            return tmpCandidatesSplitted;
        }

        /// <summary>
        /// Collects the entries right after lastItem that share its RealSize, stopping at the first
        /// different size or at the end of the list. This finds every tie only because the list is
        /// sorted by size. The start comes from IndexOf, a linear search that returns the first
        /// equal entry.
        /// </summary>
        private List<FileEntry> GetSameSizeItems(FileEntry lastItem, int currentIndex, List<FileEntry> bigList)
        {
            var items = new List<FileEntry>();
            var entryIndex = bigList.IndexOf(lastItem);
            var sameItems = true;
            while (sameItems)
            {
                var itemPlusRange = (entryIndex + items.Count + 1);
                if (itemPlusRange < bigList.Count && bigList[entryIndex].RealSize == bigList[itemPlusRange].RealSize)
                {
                    items.Add(bigList[entryIndex + items.Count + 1]);
                }
                else
                {
                    sameItems = false;
                }
            }
            return items;
        }

        /// <summary>
        /// Groups candidates by extension, case-sensitively and with "" for files without one, and
        /// counts distinct entries per group using FileEntry equality. Logs and returns only
        /// extensions with more than one entry, as anonymous objects carrying Type and Count.
        /// </summary>
        private IEnumerable<object> SplitCandidates(List<FileEntry> candidates)
        {
            var q = from x in candidates
                    group x by Path.GetExtension(x.FullPath) into g
                    let count = g.Distinct().Count()
                    select new { Type = g.Key, Count = count };

            var duplicates = (from x in q
                             where x.Count > 1
                             select x).ToList();

            foreach (var item in duplicates)
            {
                log.Info("Type: " + item.Type + " - Count: " + item.Count);
            }

            return duplicates;
        }

        #endregion

    }
}

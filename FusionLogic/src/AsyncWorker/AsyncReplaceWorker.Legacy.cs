/*
 * Replaces duplicate files with NTFS hard links to one kept file, using a single reusable
 * BackgroundWorker. Execute stores the blocks and analytics and starts ReplaceAllDuplicates. That
 * method first builds and saves a reversion backup through CreateBackupList, then links each
 * reference of each entry to its source through ReplaceFile. Last, it updates the saved backup so
 * that failed references are dropped. The delegate fields are invoked without a null check, so
 * they must be set before Execute. WorkerCompleted clears the entries and starts a cleanup thread
 * for leftover temporary links.
 */
using FusionGlobal.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Collections.ObjectModel;
using System.Windows;
using AbCommons.Models;
using AbLog.Commons.Interfaces;
using FusionGlobal;
using FusionGlobal.Dialogs;
using FusionGlobal.Helper;
using FusionHardlink;
using FusionReversion;
using FusionReversion.Models;

namespace FusionLogic.AsyncWorker
{
    public class AsyncReplaceWorker
    {
        private ResourceDictionary AppResources;
        private readonly IAbLog log;
        private readonly HardlinkWrapper hlWrapper;
        private readonly BackgroundWorker worker;
        private readonly NetworkDriveHelper ntHelper;
        /// <summary>
        /// Filled by CreateBackupList, saved by TrySaveBackup and walked by ReplaceAllDuplicates.
        /// It is cleared in WorkerCompleted, so it holds only the current run.
        /// </summary>
        private readonly List<ReversionEntry> reversionEntries;
        private readonly ReversionManager reversionManager;
        /// <summary>
        /// Collects the targets and sources that lie on network drives or UNC shares.
        /// </summary>
        private readonly List<string> networkFiles;
        /// <summary>
        /// Temporary link files that could not be deleted at once. Execute makes a new list, and
        /// the cleanup thread reads it.
        /// </summary>
        private List<string> filesToBeDeleted;

        public delegate void ReplaceDuplicateProgressEvent(int progress, FusionAnalytics analytics);
        /// <summary>
        /// These are plain delegate fields, not events: assigning one replaces any earlier handler.
        /// </summary>
        public ReplaceDuplicateProgressEvent ReplaceDuplicatesUpdateEvent;

        public delegate void ReplaceDuplicateFinishedEvent(FusionAnalytics analytics);
        public ReplaceDuplicateFinishedEvent ReplaceDuplicatesFinishedEvent;

        public delegate void CancelReplaceProcessEvent(FusionAnalytics analytics);
        public CancelReplaceProcessEvent CancelReplaceEvent;

        public ObservableCollection<DuplicateBlock> Duplicates { get; set; }

        public bool IsActive => worker.IsBusy;

        public bool IsTrial { get; set; }

        public FusionAnalytics Analytics { get; set; }


        public bool IsCanceled { get; set; }


        public AsyncReplaceWorker(AppInformation appInfo, IAbLog log, ResourceDictionary appResources)
        {
            AppResources = appResources;
            this.log = log;
            // An empty path keeps NetworkData.json in the application's local app data folder.
            ntHelper = new NetworkDriveHelper(appInfo, log, "");
            hlWrapper = new HardlinkWrapper(log);
            reversionManager = new ReversionManager(appInfo, log);
            reversionEntries = new List<ReversionEntry>();
            networkFiles = new List<string>();

            // One worker serves every Execute call, and RunWorkerAsync throws
            // InvalidOperationException while it is busy.
            worker = new BackgroundWorker
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };

            worker.ProgressChanged += ProgressChanged;
            worker.RunWorkerCompleted += WorkerCompleted;
            worker.DoWork += ReplaceAllDuplicates;
        }

        /// <summary>
        /// Builds one reversion entry per selected block, with the first selected file as source
        /// and the selected files after it as references, then saves them. Returns null on cancel,
        /// when nothing was saved, or when saving failed and the user chose Ignore or Cancel.
        /// </summary>
        private ReversionContainer CreateBackupList(DoWorkEventArgs e)
        {
            ReversionContainer container = null;

            try
            {
                int currentProgress = 0;
                decimal progress = 0;
                // Progress divides by all blocks but counts only those that produce an entry. With
                // 10 blocks of which 4 qualify, it ends at 40.
                foreach (var block in Duplicates)
                {
                    if (!block.IsSelected)
                        continue;

                    Duplicate source = null;
                    List<Duplicate> duplicates = new List<Duplicate>();

                    var firstSelected = block.Duplicates.FirstOrDefault(x => x.IsSelected);
                    var index = block.Duplicates.IndexOf(firstSelected);
                    if (block == null)
                        continue;
                    // A block with at most one selected file has nothing to link.
                    if (block.Duplicates.Where(x => x.IsSelected).Count() <= 1)
                        continue;

                    source = block.Duplicates[index];
                    // References are the selected files after the first selected one, which stays
                    // as the kept source.
                    duplicates = block.Duplicates.GetRange(index + 1, block.Duplicates.Count - index - 1).Where(x => x.IsSelected).ToList();

                    ReversionEntry entry = new ReversionEntry
                    {
                        SourceFile = source.FilePath
                    };
                    List<string> referenceFiles = new List<string>();

                    for (int duplicateIndex = 0; duplicateIndex < duplicates.Count; duplicateIndex++)
                    {
                        if (worker.CancellationPending)
                        {
                            // Entries added so far stay in the list. ReplaceAllDuplicates sees the
                            // pending cancel and stops before linking.
                            return null;
                        }

                        try
                        {
                            referenceFiles.Add(duplicates[duplicateIndex].FilePath);
                        }
                        catch (PathTooLongException pathEx)
                        {
                            log.Error(pathEx.Message);
                        }
                    }

                    // An entry without references is not stored, so every saved entry links at
                    // least one file.
                    if (referenceFiles.Count > 0)
                    {
                        entry.References = referenceFiles;
                        reversionEntries.Add(entry);
                    }

                    currentProgress++;
                    progress = ((100 / (decimal)Duplicates.Count) * (decimal)currentProgress);
                    worker.ReportProgress((int)Math.Round(progress));
                    // With 8 blocks each step is 12.5, so a trial stops after the second
                    // qualifying block, at 25.
                    if (IsTrial && progress >= 25)
                    {
                        log.Info("Trial Version: backup loop exited at 25% of overall files");
                        break;
                    }
                }

                // save entries if there are any
                if (reversionEntries.Count > 0)
                {
                    log.Info("Save Backup");
                    // Undo is assumed available before the save, and only an Ignore choice
                    // withdraws it.
                    Analytics.IsUndoAvailable = true;
                    bool tryBackup = true;

                    // Repeats until a save returns a container, or the user picks Ignore or
                    // Cancel.
                    do
                    {
                        container = TrySaveBackup();
                        if (container == null)
                        {
                            BackupOperationDialog wnd = null;
                            // The window must be created on the UI thread. Invoke blocks the
                            // worker until the dialog closes, so wnd.Result is final when read
                            // below.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                wnd = new BackupOperationDialog(AppResources, (string) AppResources["FileFusion.Dialog.BackupError.Title"], (string) AppResources["FileFusion.Dialog.BackupError.Description"]);
                                wnd.ShowDialog();
                            });

                            switch (wnd.Result)
                            {
                                case BackupOperationDialog.Results.Retry:
                                    tryBackup = true;
                                    break;
                                case BackupOperationDialog.Results.Ignore:
                                    tryBackup = false;
                                    Analytics.IsUndoAvailable = false;
                                    break;
                                case BackupOperationDialog.Results.Cancel:
                                    tryBackup = false;
                                    // CancelAsync sets CancellationPending, so
                                    // ReplaceAllDuplicates returns before any file is linked.
                                    // e.Cancel marks the run as cancelled.
                                    worker.CancelAsync();
                                    e.Cancel = true;
                                    break;
                            }
                        }
                        else
                        {
                            tryBackup = false;
                        }
                    } while (tryBackup);
                    
                }
                else
                {
                    Analytics.IsUndoAvailable = false;
                }
            }
            catch (Exception exBackup)
            {
                log.Error("Could not create backuplist", exBackup);
                // Rethrown so the worker ends with e.Error and WorkerCompleted takes its failure
                // branch.
                throw;
            }
            return container;
        }

        /// <summary>
        /// Any exception becomes null, and that null is what brings up the retry dialog.
        /// </summary>
        private ReversionContainer TrySaveBackup()
        {
            try
            {
                return reversionManager.SaveBackup(reversionEntries, Analytics);
            }
            catch (OutOfMemoryException memEx)
            {
                log.Error(memEx.Message);
            }
            catch (Exception saveEx)
            {
                log.Error(saveEx.Message);
            }

            return null;
        }

        private void ReplaceAllDuplicates(object sender, DoWorkEventArgs e)
        {
            var container = CreateBackupList(e);

            // Reached after Cancel in the dialog or a cancel while building. No file has been
            // linked yet.
            if (worker.CancellationPending)
            {
                e.Result = Analytics;
                e.Cancel = true;
                return;
            }

            int currentProgress = 0;
            // After Ignore the container is null: linking still proceeds, but the backup is not
            // updated at the end.
            foreach (var entry in reversionEntries)
            {
                List<string> replacedFiles = new List<string>();
                List<string> filesWithError = new List<string>();

                var successReplacement = false;

                for (int dupIndex = 0; dupIndex < entry.References.Count; dupIndex++)
                {
                    // This break only leaves the reference loop. The check at the end of the entry
                    // sets e.Cancel.
                    if (worker.CancellationPending)
                    {
                        e.Result = Analytics;
                        break;
                    }
                    try
                    {
                        var result = ReplaceFile(entry.SourceFile, entry.References[dupIndex]);
                        if (!string.IsNullOrWhiteSpace(result))
                        {
                            replacedFiles.Add(result);
                            // replacements count
                            Analytics.Replacements++;
                            // The first successful link of an entry adds two to Replacements and
                            // each later one adds one, so 3 linked references give 4.
                            if (!successReplacement)
                            {
                                Analytics.Replacements++;
                                successReplacement = true;
                            }
                        }
                        else
                        {
                            filesWithError.Add(entry.References[dupIndex]);
                            log.Info("Failed to create hardlink: " + entry.References[dupIndex]);
                        }
                    }
                    catch (PathTooLongException pathEx)
                    {
                        log.Error(pathEx.Message);
                    }
                }

                if (replacedFiles.Count > 0)
                {
                    Analytics.ReplacedFiles.Add(entry.SourceFile, replacedFiles);
                }

                // Removing failed references makes the updated backup list only files that were
                // linked. A reference that threw PathTooLongException is neither counted nor
                // removed.
                if (filesWithError.Count > 0)
                {
                    foreach (var file in filesWithError)
                    {
                        entry.References.Remove(file);
                    }
                }

                currentProgress++;
                decimal progress = 0;
                if (IsTrial)
                {
                    // A trial scales to 25. With 4 entries the steps 6.25, 12.5, 18.75 and 25
                    // round (to even) to 6, 12, 19 and 25.
                    progress = (25 / (decimal)reversionEntries.Count) * (decimal)currentProgress;
                }
                else
                {
                    progress = (100 / (decimal)reversionEntries.Count) * (decimal)currentProgress;
                }
                worker.ReportProgress((int)Math.Round(progress));

                if (worker.CancellationPending)
                {
                    e.Result = Analytics;
                    e.Cancel = true;
                    break;
                }
            }
            // Rewrites the saved backup with the pruned entries. Nothing is written when no backup
            // was saved.
            if (container != null)
            {
                reversionManager.UpdateBackup(container, reversionEntries);
            }
        }

        private void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            log.Debug(e.ProgressPercentage + " %");
            // BackgroundWorker raises ProgressChanged through the synchronization context captured
            // by RunWorkerAsync, usually the UI thread.
            ReplaceDuplicatesUpdateEvent(e.ProgressPercentage, Analytics);
        }

        /// <summary>
        /// A trial cancel is not reported as a cancellation: CancelReplaceEvent is not raised and
        /// IsCanceled stays false. A run that failed is reported as cancelled. The finished event
        /// fires in every case.
        /// </summary>
        private void WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                if (!IsTrial)
                {
                    IsCanceled = true;
                    Analytics.ProcessCanceled = true;
                    log.Info("Replacement Operation Canceled");
                    CancelReplaceEvent(Analytics);
                }
                else
                {
                    IsCanceled = false;
                    Analytics.ProcessCanceled = false;
                    log.Info("Trial Version Operation Canceled");
                }
            }
            else if (e.Error != null)
            {
                log.Error("Replacement Operation failed", e.Error);
                Analytics.ProcessCanceled = true;
                // The exception rethrown by CreateBackupList, or any other from DoWork, lands
                // here.
                CancelReplaceEvent(Analytics);
            }

            // Entries are cleared so the next Execute starts with an empty list.
            reversionEntries.Clear();

            // Cleanup runs on its own thread, so the finished event is raised without waiting for
            // deletes and moves.
            var cleanupThread = new Thread(CleanupFiles);
            cleanupThread.Start();

            ReplaceDuplicatesFinishedEvent(Analytics);
        }

        public void Execute(ObservableCollection<DuplicateBlock> duplicateBlocks, FusionAnalytics analytics)
        {
            if (analytics != null)
            {
                Analytics = analytics;
            }
            else
            {
                // A null argument gets fresh analytics, so the run never writes into a null
                // object.
                Analytics = new FusionAnalytics();
            }

            IsCanceled = false;
            Duplicates = duplicateBlocks;
            // A new list per run, so an earlier cleanup thread still keeps its own list.
            filesToBeDeleted = new List<string>();
            worker.RunWorkerAsync();
        }

        public void Cancel()
        {
            // Only a request: it is checked between blocks during the backup, and between
            // references and entries during linking.
            worker.CancelAsync();
        }

        /// <summary>
        /// Returns the target path when it is now a link to the source, and null otherwise (usually
        /// after adding it to SkippedFiles). For a target C:\a\x.jpg the link is first made as
        /// C:\a\x.jpg_hl.tmp in the same folder, so it sits on the same volume, and then moved over
        /// the target.
        /// </summary>
        private string ReplaceFile(string sourceFile, string targetFile)
        {
            if (sourceFile == null)
            {
                log.Info("sourceFile is null");
                return null;
            }

            // A target that already has more than one name is skipped.
            if (hlWrapper.GetFileInfo(targetFile).NumberOfLinks > 1)
            {
                log.Info(targetFile + " is already a hardlink");
                Analytics.SkippedFiles.Add(targetFile);
                return null;
            }

            // The source must open with FileShare.None, so any other open handle, or a missing
            // source, skips this target.
            if (!IsFileLocked(new FileInfo(sourceFile)))
            {
                if (hlWrapper.CreateHardlink(targetFile + "_hl.tmp", sourceFile))
                {
                    try
                    {
                        if (File.Exists(targetFile) && File.Exists(targetFile + "_hl.tmp"))
                        {
                            // File.Replace puts the temporary link under the target's name and
                            // removes the old target data, with no backup copy.
                            File.Replace(targetFile + "_hl.tmp", targetFile, null);

                            // A UNC root (\\server\share) is a network share, which DriveInfo
                            // does not accept.
                            var root = Path.GetPathRoot(targetFile);
                            // DriveInfo takes a drive root. The UNC test comes first, so a share
                            // root is never passed to it.
                            if (root.StartsWith(@"\\") || new DriveInfo(root).DriveType.Equals(DriveType.Network))
                            {
                                networkFiles.Add(targetFile);
                                if (!networkFiles.Contains(sourceFile))
                                    networkFiles.Add(sourceFile);
                            }
                        }
                        else
                        {
                            // The target is gone since the scan: the temporary link is removed and
                            // the target is skipped.
                            File.Delete(targetFile + "_hl.tmp");
                            Analytics.SkippedFiles.Add(targetFile);
                            return null;
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.Message);
                        log.Error("Replace File failed: " + targetFile + "_hl.tmp to " + targetFile);
                        log.Info("Hardlink Creation failed for " + targetFile);
                        try
                        {
                            File.Delete(targetFile + "_hl.tmp");
                            Analytics.SkippedFiles.Add(targetFile);
                            return null;
                        }
                        catch (Exception exCleanHL)
                        {
                            log.Fatal("Undo Process failed : " + exCleanHL.Message);
                            // A temporary link that cannot be deleted now is left to CleanupFiles.
                            filesToBeDeleted.Add(targetFile + "_hl.tmp");
                            Analytics.SkippedFiles.Add(targetFile);
                            return null;
                        }
                    }
                }
                else
                {
                    log.Info("Failed to create hardlink:" + targetFile);
                    Analytics.SkippedFiles.Add(targetFile);
                    return null;
                }
            }
            else
            {
                log.Info("File is locked: " + sourceFile);
                Analytics.SkippedFiles.Add(targetFile);
                return null;
            }

            //Check Replacement
            if (!File.Exists(targetFile))
            {
                log.Fatal(targetFile + " does not exist anymore");
            }


            // Each linked target adds the source's length. Linking two references to a 5 MB file
            // adds 10 MB.
            Analytics.ActualSavings += new FileInfo(sourceFile).Length;

            return targetFile;
        }

        private void CleanupFiles()
        {
            log.Info("Clean up Files: " + filesToBeDeleted.Count);
            for (int i = 0; i < filesToBeDeleted.Count; i++)
            {
                if (!IsFileLocked(new FileInfo(filesToBeDeleted[i])))
                {
                    try
                    {
                        // Deletes only this one name; the source keeps the data.
                        if (!hlWrapper.RemoveHardlink(filesToBeDeleted[i]))
                        {
                            log.Info("file cannot be deleted");
                        }
                    }
                    catch (Exception e)
                    {
                        log.Info(e.Message);
                        // A delete that throws moves the file into the temp folder instead.
                        MoveFilesToTemp(filesToBeDeleted[i]);
                    }
                }
                else
                {
                    log.Info("Cleanup Routine: File cannot be deleted. " + filesToBeDeleted[i]);
                }
            }

            // An empty root matches every path, so every remembered network file whose file is
            // gone is forgotten.
            ntHelper.CleanDeadReferences("");
        }

        private void MoveFilesToTemp(string path)
        {
            try
            {
                // A file of the same name already in the temp folder makes Move throw, and that is
                // only logged.
                File.Move(path, Path.Combine(Path.GetTempPath(), Path.GetFileName(path)));
            }
            catch (Exception e)
            {
                log.Info(e.Message);
            }
        }

        /// <summary>
        /// Missing files and files held open elsewhere both count as locked, because any exception
        /// from Open returns true.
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
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            return false;
        }
    }
}

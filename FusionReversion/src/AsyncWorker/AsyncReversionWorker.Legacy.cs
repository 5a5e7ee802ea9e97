/*
 * Replaces each still-present reference file of a reversion entry with an independent copy of the
 * entry's source file, but only where the reference has more than one hard link or lies on a
 * network drive. ReverseChanges runs on the BackgroundWorker's thread, while ProgressChanged and
 * WorkerCompleted run on the context that called Execute. Cancel only requests a stop, which
 * ReverseChanges checks between entries. One UndoAnalytics object is refilled for every entry and
 * handed back as the result only for a single-entry run, which makes WorkerCompleted raise the
 * per-entry event instead of the finished one.
 */
using FusionGlobal.Models;
using AbLog.Commons.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using FusionHardlink;

namespace FusionReversion.AsyncWorker
{
    public class AsyncReversionWorker
    {
        public List<ReversionEntry> ReversionEntries { get; set; }
        public bool IsCanceled { get; set; }

        //Delegates
        public delegate void ReversionProgressEvent(int progress);
        /// <summary>
        /// ProgressChanged invokes this directly, while the other three delegates are called only
        /// when set, so assign it before Execute.
        /// </summary>
        public ReversionProgressEvent ReversionUpdateEvent;

        public delegate void ReversionFinishedEvent();
        /// <summary>
        /// Raised after a run that was neither cancelled nor failed and delivered no per-entry
        /// result: with zero or several entries, or with one entry but no
        /// ReversionEntryCompletedEvent listener.
        /// </summary>
        public ReversionFinishedEvent ReversionCompletedEvent;

        public delegate void ReversionEntryFinishedEvent(UndoAnalytics analytics);
        public ReversionEntryFinishedEvent ReversionEntryCompletedEvent;

        public delegate void CancelReversionProcessEvent();
        public CancelReversionProcessEvent CancelReversionEvent;

        //Objects
        private readonly IAbLog log;
        private readonly BackgroundWorker worker;
        private readonly HardlinkWrapper hlWrapper;
        public AsyncReversionWorker(List<ReversionEntry> entries, IAbLog log)
        {
            this.log = log;
            ReversionEntries = entries;
            hlWrapper = new HardlinkWrapper(log);

            worker = new BackgroundWorker();


            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            worker.ProgressChanged += new ProgressChangedEventHandler(ProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(WorkerCompleted);
            worker.DoWork += new DoWorkEventHandler(ReverseChanges);
        }

        private void ReverseChanges(object sender, DoWorkEventArgs e)
        {
            // Created once; every entry resets its fields, so after the loop it describes only the
            // last entry reached.
            UndoAnalytics analytics = new UndoAnalytics();

            for (int i = 0; i < ReversionEntries.Count; i++)
            {
                analytics.Entry = ReversionEntries[i];
                analytics.FailedFiles = new List<string>();
                analytics.PassedFiles = new List<string>();
                analytics.IsCompletelyRemoved = true;

                if(analytics.Entry.References == null || analytics.Entry.References.Count == 0)
                {
                    log.Fatal("No reference entry for Reversionentry has been found. Check why this has happened. This should definitely not happen.");
                    continue;
                }

                // Checked once per entry, so a cancel requested mid-entry lets that entry finish
                // all its files first; e.Cancel makes RunWorkerCompleted see Cancelled.
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }

                var existingReferences = GetOnlyExistingFiles(analytics.Entry.References);

                log.Info("Found " + existingReferences.Count + " existing references");


                // When the recorded source is gone, the first surviving reference becomes the
                // source and the old path takes that reference's place in References. The new
                // source leaves existingReferences, so it is not deleted and copied onto itself.
                // This changes the entry object held in ReversionEntries.
                if(!File.Exists(analytics.Entry.SourceFile))
                {
                    log.Info("The declared original file is not available anymore, therefore, it will be switched with an existing link from the references.");
                    if(existingReferences.Count > 0)
                    {

                        // Example: the source A is gone, References is [B, C] and both exist; B
                        // becomes the source, References turns into [A, C], and only C is then
                        // replaced by a copy of B.
                        var tmpFile = analytics.Entry.SourceFile;
                        analytics.Entry.SourceFile = existingReferences[0];
                        analytics.Entry.References[analytics.Entry.References.IndexOf(analytics.Entry.SourceFile)] = tmpFile;
                        existingReferences.RemoveAt(0);
                    }
                    else
                    {
                        log.Info("No references for " + analytics.Entry.SourceFile + " are existing. Maybe they were deleted lately."); 
                        continue;
                    }
                }



                foreach (var candidate in existingReferences)
                {
                    try
                    {
                        // False covers both a failed delete or copy and a candidate that needed no
                        // change (a single link on a local drive); both are listed as failed and
                        // clear IsCompletelyRemoved.
                        if (ReplaceFile(analytics.Entry.SourceFile, candidate))
                        {
                            
                           analytics.PassedFiles.Add(candidate);
                        }
                        else
                        {
                            analytics.FailedFiles.Add(candidate);
                            analytics.IsCompletelyRemoved = false;
                        }
                            

                        
                        
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // These two exception types escaping ReplaceFile count the candidate as
                        // passed but mark the entry as not completely removed; any other exception
                        // ends DoWork and reaches WorkerCompleted as e.Error.
                        log.Warn("Undone: " + candidate);
                        analytics.PassedFiles.Add(candidate);
                        analytics.IsCompletelyRemoved = false;
                    }
                    catch(TargetInvocationException)
                    {
                        log.Warn("Undone: " + candidate);
                        analytics.PassedFiles.Add(candidate);
                        analytics.IsCompletelyRemoved = false;
                    }
                }
                
                // Uses i before it is incremented: with 4 entries the reports are 0, 25, 50 and
                // 75, and skipped entries report nothing.
                double progress = (double)i / (double)ReversionEntries.Count * 100;

                worker.ReportProgress((int)Math.Round(progress, 0));

            }

            // For any other count the result stays null; a single skipped entry still yields
            // analytics with empty lists and IsCompletelyRemoved true.
            if(ReversionEntries.Count==1)
                e.Result = analytics;
            
        }

        /// <summary>
        /// Keeps the order of the input, so index 0 is the first reference that exists; File.Exists
        /// gives false rather than throwing for paths it cannot check, so those are dropped too.
        /// </summary>
        private List<string> GetOnlyExistingFiles(List<string> files)
        {
            var result = new List<string>();

            foreach(var file in files)
            {
                if (File.Exists(file))
                    result.Add(file);
            }

            return result;
        }

        private void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            log.Debug(e.ProgressPercentage + " %");
            ReversionUpdateEvent(e.ProgressPercentage);
        }

        /// <summary>
        /// The checks run in this order and each returns, so at most one of the cancel, per-entry
        /// and finished events is raised; after an error none is.
        /// </summary>
        private void WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // After a cancel or an error e.Result would throw, so neither reaches it.
            if(e.Cancelled)
            {
                IsCanceled = true;
                CancelReversionEvent?.Invoke();
                log.Info("Reversion Operation Canceled");
                return;
            }

            if(e.Error != null)
            {
                log.Error("Unexpected error occurred during Undo.", e.Error);
                return;
            }

            if(e.Result != null && ReversionEntryCompletedEvent != null)
            {
                ReversionEntryCompletedEvent((UndoAnalytics)e.Result);
                return;
            }

            ReversionCompletedEvent?.Invoke();
        }

        private bool ReplaceFile(string original, string candidate)
        {
            // A file counts as linked when hlWrapper reports more than one link for it; exceptions
            // thrown by this test are outside the try below and go back to ReverseChanges.
            if(hlWrapper.GetFileInfo(candidate).NumberOfLinks > 1 || new DriveInfo(Path.GetPathRoot(candidate)).DriveType == DriveType.Network)
            {
                // Replace the linked file with an independent copy of the original
                try
                {
                    // Deleting removes only this name, and the other links keep the shared data.
                    // If Delete succeeds and Copy then fails, the candidate no longer exists when
                    // false is returned.
                    File.Delete(candidate);
                    File.Copy(original, candidate ,true);
                    
                }
                catch (UnauthorizedAccessException ex)
                {
                    log.Error(ex.GetType() + ": " + candidate + " failed to restore - " + ex.Message);
                    return false;
                }
                catch (PathTooLongException ex)
                {
                    log.Error(ex.GetType() + ": " + candidate + " failed to restore - " + ex.Message);
                    return false;
                }

                catch (ArgumentException ex)
                {
                    log.Error(ex.GetType() + ": " + candidate + " failed to restore - " + ex.Message);
                    return false;
                }

                catch (DirectoryNotFoundException ex)
                {
                    log.Error(ex.GetType() + ": " + candidate + " failed to restore - " + ex.Message);
                    return false;
                }
                catch (FileNotFoundException ex)
                {
                    log.Error(ex.GetType() + ": " + candidate + " failed to restore - " + ex.Message);
                    return false;
                }
                catch (IOException ex)
                {
                    log.Error(ex.GetType() + ": " + candidate + " failed to restore - " + ex.Message);
                    return false;
                }
                catch (NotSupportedException ex)
                {
                    log.Error(ex.GetType() + ": " + candidate + " failed to restore - " + ex.Message);
                    return false;
                }
            }
            else
            {
                log.Info("No need to restore, because it is no hardlink: " + candidate);
                return false;
            }

            log.Info(candidate + " restored successfully");
            return true;
        }

        public void Execute()
        {
            // Runs ReverseChanges on a thread-pool thread; calling this again while a run is still
            // busy throws InvalidOperationException.
            worker.RunWorkerAsync();
        }
        public void Cancel()
        {
            // Only sets CancellationPending; if ReverseChanges has already passed its last check,
            // the run still ends as completed, not cancelled.
            worker.CancelAsync();
        }

    }
}

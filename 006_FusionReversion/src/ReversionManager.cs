using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using FusionReversion.Models;
using FusionReversion.AsyncWorker;
using FusionGlobal.Models;
using AbLog.Commons.Interfaces;
using FusionHardlink;
using AbCommons.Helper;
using AbCommons.Models;

namespace FusionReversion
{
    /// <summary>
    /// Keeps an index file, backup.json, in the application's local data folder, listing every run.
    /// Each run's entries sit in their own file under Backups, named by the run's ID. Reversions
    /// run on AsyncReversionWorker, and its events are passed on through the Forward* delegates.
    /// </summary>
    public class ReversionManager
    {
        public delegate void ReversionForwardProgressEvent(int progress);
        public ReversionForwardProgressEvent ForwardUpdateEvent;
        public ReversionForwardFinishedEvent ForwardFinishedEvent;
        public EntryReversionForwardFinishedEvent ForwardEntryFinishedEvent;
        public ReversionCancelEvent ProcessCancelEvent;

        public delegate void ReversionForwardFinishedEvent();

        public delegate void EntryReversionForwardFinishedEvent(UndoAnalytics analytics);

        public delegate void ReversionCancelEvent(Analytics analytics);
        private AsyncWorker.AsyncReversionWorker revWorker;
        /// <summary>
        /// Both constants begin with a backslash because they are appended straight to the folder
        /// path, e.g. folderPath + @"\backup.json".
        /// </summary>
        private const string backupFolderName = @"\Backups";
        private const string filename = @"\backup.json";
        private readonly string folderPath;
        private readonly string backupEntriesPath;
        private readonly IAbLog log;
        private readonly HardlinkWrapper hlWrapper;
        public ReversionManager(AppInformation appInfo, IAbLog log)
        {
            this.log = log;
            folderPath = ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo);
            backupEntriesPath = ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo) + backupFolderName;
            hlWrapper = new HardlinkWrapper(log);

            // Creates the Backups folder up front so that SaveEntries has a folder to write each
            // run's file into.
            if (!Directory.Exists(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo) + backupFolderName))
            {
                log.Error("Backup directory does not exist.");
                DirectoryInfo info = Directory.CreateDirectory(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo) + backupFolderName);

                if (info != null && info.Exists == true)
                {
                    log.Info("Backup directory " + info.FullName + " created.");
                }
            }
        }
        /// <summary>
        /// Returns null and writes nothing when entries is null. Otherwise the entries file is
        /// written before the container is added to the index. A failure writing the entries file
        /// is only logged, and the container is still added.
        /// </summary>
        public ReversionContainer SaveBackup(List<ReversionEntry> entries, FusionAnalytics analytics)
        {
            

            var container = new ReversionContainer()
            {
                Date = DateTime.Now,
                ID = Guid.NewGuid(),
            };

            if(entries == null)
            {
                log.Error("Backup failed to save.");
                log.Error("Entries: " + entries);
                return null;
            }

            // Gives e.g. "<local app data>\Backups\<guid>", a file with no extension, one per run.
            container.BackupPath = backupEntriesPath + @"\" +container.ID.ToString();
            container.Analytics = analytics;
            

            SaveEntries(container.ID, container.BackupPath, entries);

            AddBackup(container);

            

            return container;
        }
        /// <summary>
        /// Reads, appends to and rewrites the whole index. If the index cannot be read, the new
        /// list holds only this container and replaces the old file.
        /// </summary>
        public void AddBackup(ReversionContainer container)
        {
            List<ReversionContainer> containerList = LoadBackups();

            if (containerList == null)
            {
                log.Error("Backups cannot be loaded.");
                containerList = new List<ReversionContainer>();
            }

            containerList.Add(container);

            SaveBackups(containerList);

            log.Info("Backup added");

        }
        /// <summary>
        /// Overwrites backup.json with the full list. Errors are logged and swallowed, so callers
        /// are not told when a save fails.
        /// </summary>
        public void SaveBackups(List<ReversionContainer> containerList)
        {

            try
            {
                SerializationHelper.JsonSerializeToFile(containerList, folderPath + filename);
            }
            catch(Exception ex)
            {
                log.Error("Cannot save backup with backuplist to " + folderPath + filename);
                log.Error(ex.Message);
                return;
            }

            log.Info("Backups updated");
        }
        public void SaveEntries(Guid containerId, string backupPath, List<ReversionEntry> entries)
        {
            
            try
            {
                SerializationHelper.JsonSerializeToFile(entries, backupPath);
            }
            catch(Exception ex)
            {
                log.Error("Cannot save backup entries for id " + containerId.ToString() + " to " + backupPath);
                log.Error(ex.Message);
                return;
            }
                

            log.Info("Entries ("+entries.Count+" items) saved at " + backupPath);
        }

        /// <summary>
        /// Returns null on any read or parse error, including a missing entries file.
        /// </summary>
        public List<ReversionEntry> LoadEntries(ReversionContainer container)
        {
            try
            {
                return SerializationHelper.JsonDeserializeFromFile<List<ReversionEntry>>(container.BackupPath);
            }
            catch(Exception ex)
            {
                log.Error("Cannot load backup entries for id " + container.ID.ToString() + " from " + container.BackupPath);
                log.Error(ex.Message);
                return null;
            }
            
        }
        /// <summary>
        /// The entries file is written before the container is looked up, so it is saved even when
        /// the ID is not in the index.
        /// </summary>
        public void UpdateBackup(ReversionContainer container, List<ReversionEntry> entries)
        {
            try
            {
                List<ReversionContainer> reversionList = LoadBackups();

                if(reversionList == null)
                {
                    log.Error("Backups cannot be loaded and therefore not updated.");
                    return;
                }

                if(entries != null)
                    SaveEntries(container.ID, container.BackupPath, entries);


                // Single throws InvalidOperationException both when the ID is absent and when it
                // occurs twice, so both cases reach the second catch.
                var containerToReplace = reversionList.Single(x => x.ID == container.ID);
                reversionList[reversionList.IndexOf(containerToReplace)] = container;

                SaveBackups(reversionList);

                log.Info("Backup (" + container.ID + ") updated");

            }
            catch (ArgumentNullException ex)
            {
                log.Error("Backup to be updated cannot be found in backuplist");
                log.Error(ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                log.Error("ID exist multiple times");
                log.Error(ex.Message);
            }
            catch (Exception ex)
            {
                log.Error("Backup (" + container.ID + ") couldn´t be updated.");
                log.Error(ex.Message);
            }
        }
        /// <summary>
        /// Applies the result of a single-entry undo to the run's entries file. A fully undone
        /// entry is removed. Otherwise the entry keeps only its failed references. The index itself
        /// is not rewritten.
        /// </summary>
        public void PatchBackup(Guid guid, UndoAnalytics itemAnalytics)
        {
            try
            {
                List<ReversionContainer> reversionList = LoadBackups();
                

                if(reversionList == null)
                {
                    log.Error("Backups cannot be loaded and therefore not patched.");
                    return;
                }
                var containerToUpdate = reversionList.Single(x => x.ID == guid);
                var entriesToUpdate = LoadEntries(containerToUpdate);


                if(entriesToUpdate == null)
                {
                    log.Error("Cannot patch backup. Container does not exist");
                    return;
                }

                if(itemAnalytics.IsCompletelyRemoved == true)
                {
                    // An entry whose SourceFile is not found leaves the file untouched, and
                    // nothing is logged.
                    if(entriesToUpdate.Find(x => x.SourceFile == itemAnalytics.Entry.SourceFile) != null)
                    {
                        var index = entriesToUpdate.FindIndex(x => x.SourceFile == itemAnalytics.Entry.SourceFile);
                        
                        entriesToUpdate.RemoveAt(index);

                        SaveEntries(containerToUpdate.ID, containerToUpdate.BackupPath, entriesToUpdate);
                    }
                    else
                    {
                        return;
                    }

                    
                    
                }
                else
                {
                    // If no entry matches, FindIndex gives -1 and RemoveAt throws. The catch then
                    // returns without logging.
                    try
                    {
                        var tmpItem = entriesToUpdate.Find(x => x.SourceFile == itemAnalytics.Entry.SourceFile);
                        var index = entriesToUpdate.FindIndex(x => x.SourceFile == itemAnalytics.Entry.SourceFile);

                        entriesToUpdate.RemoveAt(index);

                        // Files that were undone drop out of References, so a later retry only
                        // touches those that failed.
                        tmpItem.References = itemAnalytics.FailedFiles;

                        // The entry is re-added at the end, so its position in the list changes.
                        entriesToUpdate.Add(tmpItem);

                        SaveEntries(containerToUpdate.ID, containerToUpdate.BackupPath, entriesToUpdate);
                    }
                    catch (Exception)
                    {
                        return;
                    }


                    
                }
                

  

            }
            catch (Exception)
            {
                log.Error("Backup (" + guid + ") couldn´t be patched.");
            }
        }
        /// <summary>
        /// First throws when the ID is not in the index, and nothing here catches it. Only the
        /// index record is removed; the entries file is not deleted.
        /// </summary>
        public void RemoveBackup(ReversionContainer obj)
        {
            var reversionList = LoadBackups();

            if(reversionList != null)
            reversionList.Remove(reversionList.Where(backup => backup.ID == obj.ID).First());
            else
            {
                log.Warn("Not able to Remove Backup!");

                return;
            }

            SaveBackups(reversionList);
        }
        /// <summary>
        /// Returns three kinds of result: the stored list; null when backup.json exists but cannot
        /// be read; and an empty list when the folder or file is missing, as on first run. Callers
        /// treat null as a failure.
        /// </summary>
        public List<ReversionContainer> LoadBackups()
        {
            var result = new List<ReversionContainer>();

            if (Directory.Exists(folderPath) == true)
            {
                if (File.Exists(folderPath + filename))
                {
                    var backupList = new List<ReversionContainer>();

                    try
                    {
                        backupList = SerializationHelper.JsonDeserializeFromFile<List<ReversionContainer>>(folderPath + filename);
                    }
                    catch(Exception ex)
                    {
                        log.Error("Cannot load Backup from " + folderPath + filename);
                        log.Error(ex.Message);

                        return null;
                    }
                    

                    

                    

                    return backupList;
                }
                

                log.Error("Load Backups from json failed - File ( " + folderPath + "\\backup.json) does not exist)");
                
            }
            else
            {
                log.Error("Load Backups from json failed - Directory ( " + folderPath + ") does not exist)");
            }

            return result;
        }
        /// <summary>
        /// Only the whole-run path wires ReversionCompletedEvent, so its end is reported through
        /// ForwardFinishedEvent. Each call replaces revWorker.
        /// </summary>
        public void RestoreBackup(ReversionContainer container)
        {
            var entries = LoadEntries(container);

            //Async reverse changes provided in Backupfile
            revWorker = new AsyncReversionWorker(entries, log);
            container.IsUndoing = true;
            revWorker.ReversionUpdateEvent = ReversionUpdate;
            revWorker.ReversionCompletedEvent = ReversionFinished;
            revWorker.Execute();
        }
        /// <summary>
        /// Wires ReversionEntryCompletedEvent, so the worker hands back the UndoAnalytics for this
        /// one entry through ForwardEntryFinishedEvent. That result is the shape PatchBackup takes.
        /// </summary>
        public void RestoreBackupEntry(ReversionEntry entry)
        {
            var items = new List<ReversionEntry>();

            items.Add(entry);

            revWorker = new AsyncReversionWorker(items, log)
            {
                ReversionUpdateEvent = ReversionUpdate,
                ReversionEntryCompletedEvent = ReversionEntryFinished

            };
            revWorker.Execute();
        }
        
        /// <summary>
        /// BackgroundWorker raises progress and completion on the synchronization context captured
        /// by RunWorkerAsync, so these run on the UI thread when started from one.
        /// </summary>
        private void ReversionUpdate(int progress)
        {
            ForwardUpdateEvent?.Invoke(progress);
        }
        private void ReversionFinished()
        {
            ForwardFinishedEvent?.Invoke();
        }

        private void ReversionEntryFinished(UndoAnalytics analytics)
        {
            ForwardEntryFinishedEvent?.Invoke(analytics);
        }

    }
}

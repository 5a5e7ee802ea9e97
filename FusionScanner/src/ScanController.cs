/*
 * Starts background scans for a configuration and relays the worker's progress, cancel and finish
 * callbacks to the controller's own events. Each Scan call builds a fresh AsyncScanWorker,
 * attaches the relay handlers and runs it. IsScanActive and Cancel refer only to the worker from
 * the latest Scan. Finished delivers the results as file entries grouped per drive, together with
 * the ScanAnalytics object.
 */
using AbCommons.Models;
using AbLog.Commons.Interfaces;
using AbMft;
using AbMft.FileSystemScanner;
using FusionGlobal;
using FusionGlobal.Models;
using FusionScanner.AsyncWorker;
using System.Collections.Generic;
using System.IO;

namespace FusionScanner
{
    public class ScanController
    {
        private IAbLog log;
        private AppInformation appInfo;
        /// <summary>
        /// This stays null until the first Scan, and then holds only the latest worker.
        /// </summary>
        private AsyncScanWorker scanWorker;
        /// <summary>
        /// Subscribers attach to the controller's events; each Scan builds a new worker whose
        /// callbacks are relayed here.
        /// </summary>
        public event ScanFinishedEvent Finished;
        public event ScanProgressEvent ProgressUpdated;
        public event ScanCancelEvent Cancelled;

        public bool IsScanActive
        {
            // This is false before any Scan and after the latest worker reports that it is no
            // longer active.
            get { return scanWorker != null && scanWorker.IsActive; }
        }

        public ScanController(IAbLog log, AppInformation appInfo)
        {
            this.log = log;
            this.appInfo = appInfo;
        }

        private void OnWorkerCancelled(ScanAnalytics analytics)
        {
            // The event is null when nothing has subscribed, so invoking it without this check
            // would throw.
            if(Cancelled != null)
            {
                Cancelled.Invoke(analytics);
            }
        }

        private void OnWorkerProgress(int progress, ScanAnalytics analytics)
        {
            if(ProgressUpdated != null)
            {
                ProgressUpdated.Invoke(progress, analytics);
            }
        }

        private void OnWorkerFinished(Dictionary<DriveInfo, List<FileEntry>> driveCandidates, ScanAnalytics analytics)
        {
            if(Finished != null)
            {
                Finished.Invoke(driveCandidates, analytics);
            }
        }

        /// <summary>
        /// Starts a new worker for this configuration and returns; progress, cancel and results
        /// arrive later through the events.
        /// </summary>
        public void Scan(FusionConfiguration config, ScanAnalytics analytics)
        {
            // The earlier worker reference is replaced without being cancelled, so later Cancel
            // calls reach only this new worker.
            this.scanWorker = new AsyncScanWorker(config, analytics, log, appInfo);
            this.scanWorker.DuplicateScanFinishedEvent = OnWorkerFinished;
            this.scanWorker.ProgressUpdateEvent = OnWorkerProgress;
            this.scanWorker.ProcessCancelEvent = OnWorkerCancelled;
            // The handlers are attached before Execute, so the worker's first callbacks already
            // reach the controller.
            scanWorker.Execute();
        }

        public void Cancel()
        {
            // Cancel does nothing when there is no active worker or when that worker was already
            // cancelled.
            if(IsScanActive && scanWorker.IsCanceled == false)
            {
                scanWorker.Cancel();
            }
        }
        
        public delegate void ScanCancelEvent(ScanAnalytics analytics);
        /// <summary>
        /// The results map each DriveInfo to the list of entries found on that drive.
        /// </summary>
        public delegate void ScanFinishedEvent(Dictionary<DriveInfo, List<FileEntry>> driveCandidates, ScanAnalytics analytics);
        public delegate void ScanProgressEvent(int progress, ScanAnalytics analytics);
    }
}

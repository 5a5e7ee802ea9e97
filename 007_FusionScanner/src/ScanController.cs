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
        private AsyncScanWorker scanWorker;
        /// <summary>
        /// These are public delegate fields, not events, so any assignment replaces the previous
        /// subscriber.
        /// </summary>
        public ScanFinishedEvent DuplicateScanFinishedEvent;
        public ScanProgressEvent ProgressUpdateEvent;
        public ScanCancelEvent ProcessCancelEvent;

        public bool IsScanActive
        {
            get { return scanWorker.IsActive; }
        }

        /// <summary>
        /// Routes the worker's callbacks through this class, so subscribers attach to the
        /// controller's fields and never touch the worker.
        /// </summary>
        public ScanController(FusionConfiguration config, Analytics analytics, IAbLog log, AppInformation appInfo)
        {
            this.log = log;
            this.scanWorker = new AsyncScanWorker(config, analytics, log, appInfo);
            this.scanWorker.DuplicateScanFinishedEvent = new AsyncScanWorker.ScanFinishedEvent(ResultEvent);
            this.scanWorker.ProgressUpdateEvent = new AsyncScanWorker.ScanProgressEvent(ProgressEvent);
            this.scanWorker.ProcessCancelEvent = new AsyncScanWorker.ScanCancelEvent(CancelEvent);
        }

        /// <summary>
        /// Each relay drops the callback when nobody has subscribed, so the worker can raise it
        /// without a null check of its own.
        /// </summary>
        private void CancelEvent(Analytics analytics)
        {
            if(ProcessCancelEvent != null)
            {
                ProcessCancelEvent.Invoke(analytics);
            }
        }

        private void ProgressEvent(int progress, Analytics analytics)
        {
            if(ProgressUpdateEvent != null)
            {
                ProgressUpdateEvent.Invoke(progress, analytics);
            }
        }

        /// <summary>
        /// Candidates arrive keyed by drive. Each list holds the entries found on that drive.
        /// </summary>
        private void ResultEvent(Dictionary<DriveInfo, List<FileEntry>> driveCandidates, Analytics analytics)
        {
            if(DuplicateScanFinishedEvent != null)
            {
                DuplicateScanFinishedEvent.Invoke(driveCandidates, analytics);
            }
        }

        /// <summary>
        /// Starts the worker and returns; progress, cancel and results arrive later through the
        /// event fields.
        /// </summary>
        public void Scan()
        {
            scanWorker.Execute();
        }

        public void Cancel()
        {
            // The check skips a second cancel request while one is already pending, and skips
            // cancelling when no scan is running.
            if(scanWorker.IsActive && scanWorker.IsCanceled == false)
            {
                scanWorker.Cancel();
            }
        }
        
        public delegate void ScanCancelEvent(Analytics analytics);
        public delegate void ScanFinishedEvent(Dictionary<DriveInfo, List<FileEntry>> driveCandidates, Analytics analytics);
        public delegate void ScanProgressEvent(int progress, Analytics analytics);
    }
}

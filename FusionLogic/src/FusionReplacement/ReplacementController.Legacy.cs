/*
 * Wraps an AsyncReplaceWorker for callers that use delegate fields instead of events: the worker's
 * progress, finish and cancel callbacks are bound to private methods that forward to this
 * controller's matching delegate fields when they are set. ReplaceFiles passes the trial flag on
 * and starts the worker, while Cancel asks the worker to stop only while it is active and not
 * already cancelled.
 */
using System.Collections.ObjectModel;
using System.Windows;
using AbCommons.Models;
using AbLog.Commons.Interfaces;
using FusionGlobal.Models;
using FusionLogic.AsyncWorker;

namespace FusionReplacement
{
    public class ReplacementController
    {
        private readonly AsyncReplaceWorker replaceWorker;
        private ResourceDictionary AppResources;

        public delegate void ReplaceDuplicateProgressEvent(int progress, FusionAnalytics analytics);

        /// <summary>
        /// A public field rather than an event, so assigning it replaces any earlier handler.
        /// </summary>
        public ReplaceDuplicateProgressEvent ReplaceDuplicatesUpdateEvent;

        public delegate void ReplaceDuplicateFinishedEvent(FusionAnalytics analytics);

        public ReplaceDuplicateFinishedEvent ReplaceDuplicatesFinishedEvent;

        public delegate void CancelReplaceProcessEvent(FusionAnalytics analytics);

        public CancelReplaceProcessEvent CancelReplaceEvent;

        #region Constructor

        public ReplacementController(AppInformation appInfo, IAbLog log, ResourceDictionary appResources)
        {
            AppResources = appResources;
            // The worker calls this controller's methods, so callers can swap the public delegate
            // fields later without rewiring the worker.
            replaceWorker = new AsyncReplaceWorker(appInfo, log, appResources)
            {
                CancelReplaceEvent = CancelReplacement,
                ReplaceDuplicatesUpdateEvent = UpdateReplacement,
                ReplaceDuplicatesFinishedEvent = FinishReplacement
            };
        }

        #endregion

        #region Workflow Methods

        private void FinishReplacement(FusionAnalytics analytics)
        {
            // An unset handler makes this a no-op.
            if (ReplaceDuplicatesFinishedEvent != null) ReplaceDuplicatesFinishedEvent(analytics);
        }

        private void UpdateReplacement(int progress, FusionAnalytics analytics)
        {
            if (ReplaceDuplicatesUpdateEvent != null) ReplaceDuplicatesUpdateEvent(progress, analytics);
        }

        private void CancelReplacement(FusionAnalytics analytics)
        {
            if (CancelReplaceEvent != null) CancelReplaceEvent(analytics);
        }

        #endregion


        #region Replacement

        /// <summary>
        /// Replaces all duplicate files with hardlinks of a testified source file
        /// </summary>
        public void ReplaceFiles(ObservableCollection<DuplicateBlock> duplicateBlocks, FusionAnalytics analytics)
        {
            // The flag is only copied when true, so a worker already set to trial stays in trial
            // after IsTrial is cleared.
            if (IsTrial)
            {
                replaceWorker.IsTrial = true;
            }
            replaceWorker.Execute(duplicateBlocks, analytics);
        }

        public void Cancel()
        {
            if (replaceWorker.IsActive && !replaceWorker.IsCanceled)
            {
                replaceWorker.Cancel();
            }
        }

        #endregion

        public bool IsTrial { get; set; }

        public bool IsActive => replaceWorker.IsActive;
    }
}

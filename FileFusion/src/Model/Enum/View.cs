namespace FileFusion.Model.Enum
{
    /// <summary>
    /// Application's possible views
    /// </summary>
    public enum View
    {
        /// <summary>
        /// OneClick view where the complete perfect matches can be cleaned
        /// </summary>
        OneClick,
        /// <summary>
        /// Drive's view where the complete perfect matches on the specific disks can be cleaned
        /// </summary>
        Drives,
        /// <summary>
        /// Folder's view where the complete perfect matches on the specific folders can be cleaned
        /// </summary>
        Folders,
        /// <summary>
        /// Deduplication's view where the most elements can be cleaned
        /// </summary>
        Deduplication,
        /// <summary>
        /// Report's view with last finished operations
        /// </summary>
        Report,
        /// <summary>
        /// Undo's view with the list of all removed files
        /// </summary>
        Undo,
        /// <summary>
        /// Expert Settings' view with the application set to full mode
        /// </summary>
        ExpertSettings,
        /// <summary>
        /// Settings's view
        /// </summary>
        Settings,
        /// <summary>
        /// Trial Expired view
        /// </summary>
        TrialExpired,
        /// <summary>
        /// Trial Expert view
        /// </summary>
        TrialExpertSettings,
        /// <summary>
        /// Undo's detailed view
        /// </summary>
        UndoDetails,
        /// <summary>
        /// New Drive connection view
        /// </summary>
        ConnectDriveView,
        /// <summary>
        /// Scan's view when there is an ongoing scan
        /// </summary>
        ScanView,
        /// <summary>
        /// Candidate's view
        /// </summary>
        Candidates,
        /// <summary>
        /// AutoScan's view with the monitored folders
        /// </summary>
        AutoScan,
        /// <summary>
        /// Developer's view, only in debug mode
        /// </summary>
        DevView
    }
}

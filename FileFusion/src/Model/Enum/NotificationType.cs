namespace FileFusion.Model.Enum
{
    /// <summary>
    /// Kinds of notifications the NotificationService shows
    /// </summary>
    public enum NotificationType
    {
        /// <summary>
        /// Duplicates found, the user decides: fuse, skip, remember
        /// </summary>
        Detection,
        /// <summary>
        /// Duplicates found by the AutoScan baseline scan
        /// </summary>
        AutoScan,
        /// <summary>
        /// Duplicates found while watching the AutoScan folders
        /// </summary>
        Monitoring,
        /// <summary>
        /// Duplicates that were fused
        /// </summary>
        DuplicateFused,
        /// <summary>
        /// Duplicates that were detected
        /// </summary>
        DuplicateDetected
    }
}

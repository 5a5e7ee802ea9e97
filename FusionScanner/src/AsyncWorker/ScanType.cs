namespace FusionScanner.AsyncWorker
{
    /// <summary>
    /// Identify scantype, because scan behaviour is different
    /// </summary>
    public enum ScanType
    {
        /// <summary>
        /// Explicit values keep each member's number fixed if members are reordered.
        /// </summary>
        Drive = 0,
        Folder = 1
    }
}

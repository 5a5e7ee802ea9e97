namespace FusionGlobal.Enums;

/// <summary>
/// Identifies what started a scan.
/// </summary>
public enum ScanType
{
    /// <summary>
    /// On start and on restart
    /// </summary>
    Auto,

    /// <summary>
    /// User starts scan process
    /// </summary>
    Manual,

    /// <summary>
    /// File monitor to collect database informations in background
    /// </summary>
    Monitor
}

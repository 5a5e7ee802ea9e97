namespace FileFusion.Interfaces;

/// <summary>
/// How a version compares with the version the savings are restricted to.
/// </summary>
public enum VersionComparisonResult
{
    Older,
    Same,
    Newer
}

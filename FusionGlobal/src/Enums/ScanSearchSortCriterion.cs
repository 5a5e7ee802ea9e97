using System.ComponentModel;

namespace FusionGlobal.Enums;

/// <summary>
/// Description text is meant for display. Renaming a member changes any string form of it that was
/// persisted.
/// </summary>
public enum ScanSearchSortCriterion
{
    /// <summary>
    /// Size (ascending)
    /// </summary>
    [Description("Size (ascending)")]
    SizeASC,

    /// <summary>
    /// Size (descending)
    /// </summary>
    [Description("Size (descending)")]
    SizeDESC,

    /// <summary>
    /// filename (ascending)
    /// </summary>
    [Description("Filename (ascending)")]
    FileNameASC,

    /// <summary>
    /// filename (descending)
    /// </summary>
    [Description("Filename (descending)")]
    FileNameDESC,

    /// <summary>
    /// count (ascending)
    /// </summary>
    [Description("Count (ascending)")]
    CountASC,

    /// <summary>
    /// count (descending)
    /// </summary>
    [Description("Count (descending)")]
    CountDESC
}

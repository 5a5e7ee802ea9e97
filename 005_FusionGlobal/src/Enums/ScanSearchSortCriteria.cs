using System.ComponentModel;

namespace FusionGlobal.Enums
{
    /// <summary>
    /// Each member carries its display label in a Description attribute, so renaming a member
    /// leaves its label unchanged.
    /// </summary>
    public enum ScanSearchSortCriteria
    {
        [Description("Size (ascending)")]
        SizeASC,

        [Description("Size (descending)")]
        SizeDESC,

        [Description("Filename (ascending)")]
        FileNameASC,

        [Description("Filename (descending)")]
        FileNameDESC,

        [Description("Count (ascending)")]
        CountASC,

        [Description("Count (descending)")]
        CountDESC
    }
}

/*
 * Six sort orders that pair ascending and descending by size, by name and by count, each with
 * display text in a Description attribute.
 */
using System.ComponentModel;

namespace FusionGlobal.Enums
{
    public enum ScanSearchSortCriteria
    {
        [Description("Size (ascending)")]
        FILESIZE_ASC,

        [Description("Size (descending)")]
        FILESIZE_DESC,

        /// <summary>
        /// The BLOCKNAME members show the display text Filename.
        /// </summary>
        [Description("Filename (ascending)")]
        BLOCKNAME_ASC,

        [Description("Filename (descending)")]
        BLOCKNAME_DESC,

        [Description("Count (ascending)")]
        DUPLICATECOUNT_ASC,

        [Description("Count (descending)")]
        DUPLICATECOUNT_DESC
    }
}

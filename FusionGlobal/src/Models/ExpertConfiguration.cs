/*
 * Holds a user's scan settings: hidden-file and media-only switches, a minimum size threshold, the
 * comparison algorithm, a blacklist, the reversion type and file filters, plus which settings
 * expanders were last open. The lists start as null until assigned.
 */
using System.Collections.Generic;
using FusionGlobal.Enums;
using FusionGlobal.Filter;

namespace FusionGlobal.Models
{
    public class ExpertConfiguration
    {
        #region Properties
        /// <summary>
        /// SafeScan of a new configuration.
        /// </summary>
        public const bool SafeScanDefaultValue = true;

        public List<ExpertSettingsExpander> LastOpenedExpanders { get; set; }

        public bool IncludeHiddenFiles { get; set; }

        public bool SafeScan { get; set; }

        public bool OnlyMediaFiles { get; set; }

        public int MinSizeThreshold { get; set; }

        public ComparisonAlgorithm Algorithm { get; set; }

        public List<string> Blacklist { get; set; }

        public ReversionType ReversionType { get; set; }

        public List<FileFilter> Filters { get; set; }

        public bool IsFileTypeFiltered { get; set; }
        #endregion
    }
}

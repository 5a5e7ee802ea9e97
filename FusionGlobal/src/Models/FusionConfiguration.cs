/*
 * Bundles the inputs for one run: where to scan, the source paths and the user's expert settings.
 * AutoScanOption is not set by the constructor and keeps its enum default until assigned.
 */
using FusionGlobal.Enums;

namespace FusionGlobal.Models
{
    public class FusionConfiguration
    {
        #region Constructor
        public FusionConfiguration(ScanLocation scanLocation, string[] sources, ExpertConfiguration userConfig)
        {
            ScanLocation = scanLocation;
            Sources = sources;
            UserConfig = userConfig;
        }
        #endregion

        #region Properties
        public ExpertConfiguration UserConfig { get; set; }

        public string[] Sources { get; set; }

        public ScanLocation ScanLocation { get; set; }

        public AutoScanOption AutoScanOption { get; set; }
        #endregion
    }
}

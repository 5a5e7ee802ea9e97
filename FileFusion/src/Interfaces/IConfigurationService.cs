using FusionGlobal.Models;

namespace FileFusion.Interfaces
{
    /// <summary>
    /// Holds the expert configuration (saved) and the configuration of the next scan.
    /// </summary>
    public interface IConfigurationService
    {
        void SetFusionConfiguration(FusionConfiguration fc);

        FusionConfiguration GetFusionConfiguration();

        ExpertConfiguration GetExpertConfiguration();

        bool SaveExpertSettings(ExpertConfiguration expertConfiguration);
    }
}

using FusionGlobal.Models;

namespace FileFusion.Interfaces;

/// <summary>
/// Holds the expert configuration (ExpertConfigurationV2.json) and the configuration of the
/// current scan.
/// </summary>
public interface IConfigurationService
{
    void SetFusionConfiguration(FusionConfiguration fc);

    FusionConfiguration GetFusionConfiguration();

    ExpertConfiguration GetExpertConfiguration();

    bool SaveExpertSettings(ExpertConfiguration expertConfiguration);
}

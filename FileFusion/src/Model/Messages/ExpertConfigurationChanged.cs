/*
 * Message carrying an updated ExpertConfiguration. The property is get-only, so receivers cannot
 * replace the instance.
 */
using FusionGlobal.Models;

namespace FileFusion.Model.Messages;

public class ExpertConfigurationChanged
{
    public ExpertConfiguration Configuration { get; }

    public ExpertConfigurationChanged(ExpertConfiguration expertConfiguration)
    {
        Configuration = expertConfiguration;
    }
}

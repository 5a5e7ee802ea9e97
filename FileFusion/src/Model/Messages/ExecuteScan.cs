/*
 * Message carrying the FusionConfiguration a scan should use, fixed at construction.
 */
using FusionGlobal.Models;

namespace FileFusion.Model.Messages;

public class ExecuteScan
{
    public FusionConfiguration Configuration { get; }

    public ExecuteScan(FusionConfiguration configuration)
    {
        Configuration = configuration;
    }
}

/*
 * Navigation message carrying a target view and the FusionConfiguration it opens with; both are
 * immutable after construction.
 */
using FileFusion.Model.Enum;
using FusionGlobal.Models;

namespace FileFusion.Model.Messages;

public class GoToViewWithConfig
{
    public Enum.View View { get; }

    public FusionConfiguration Configuration { get; }

    public GoToViewWithConfig(Enum.View view, FusionConfiguration config)
    {
        View = view;
        Configuration = config;
    }
}

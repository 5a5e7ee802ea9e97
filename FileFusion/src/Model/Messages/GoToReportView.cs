/*
 * Navigation message carrying FusionAnalytics. The target view is implied by the type, not passed
 * in.
 */
using FileFusion.Model.Enum;
using FusionGlobal.Models;

namespace FileFusion.Model.Messages;

public class GoToReportView
{
    public FusionAnalytics Analytics { get; }

    public GoToReportView(FusionAnalytics fusionAnalytics)
    {
        Analytics = fusionAnalytics;
    }
}

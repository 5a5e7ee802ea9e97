using FileFusion.Model.Enum;
using FusionGlobal.Models;

namespace FileFusion.Model.Messages;

/// <summary>
/// Navigates to a view with scan analytics.
/// </summary>
public class GoToViewWithAnalytics
{
    public FusionGlobal.Models.ScanAnalytics ScanAnalytics { get; }

    public Enum.View View { get; }

    public GoToViewWithAnalytics(Enum.View view, FusionGlobal.Models.ScanAnalytics scanAnalytics)
    {
        View = view;
        ScanAnalytics = scanAnalytics;
    }
}

/*
 * Totals the savings of the recorded merge runs: each backup container that was not restored and
 * has analytics adds its freed space and fused file count, and the newest such date becomes
 * LatestFusing.
 */
using AbDefault;
using FileFusion.Model;
using FusionReversion;

namespace FileFusion.Helpers;

/// <summary>
/// Totals of the recorded merge runs that were not undone, from ReversionManager's backup.json.
/// </summary>
public static class HistoryHelper
{
    public static GeneralStatistics LoadHistorySavings()
    {
        var statistics = new GeneralStatistics();
        var reversionManager = new ReversionManager(AbstractApplication.AppInformation, AbstractApplication.Log);

        // A null backup list counts as empty, which leaves the statistics at their initial values.
        foreach (var container in reversionManager.LoadBackups() ?? [])
        {
            if (container.IsRestored || container.Analytics == null)
            {
                continue;
            }

            statistics.FreedSpace += container.Analytics.ActualSavings;
            statistics.FilesFused += container.Analytics.Replacements;

            if (container.Date > statistics.LatestFusing)
            {
                statistics.LatestFusing = container.Date;
            }
        }

        return statistics;
    }
}

/*
 * Message carrying one read-only flag, ToggleMonitoring, set at construction.
 */
namespace FileFusion.Model.Messages;

public class IsMonitoringChanged
{
    public bool ToggleMonitoring { get; }

    public IsMonitoringChanged(bool toggleMonitoring)
    {
        ToggleMonitoring = toggleMonitoring;
    }
}

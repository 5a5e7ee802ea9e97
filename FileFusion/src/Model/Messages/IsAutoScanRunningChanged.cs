/*
 * Message broadcasting the new auto-scan running state as a single read-only flag.
 */
namespace FileFusion.Model.Messages;

public class IsAutoScanRunningChanged
{
    public bool IsAutoScanRunning { get; }

    public IsAutoScanRunningChanged(bool isAutoScanRunning)
    {
        IsAutoScanRunning = isAutoScanRunning;
    }
}

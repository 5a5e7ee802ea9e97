/*
 * Extends the file-system event arguments with the monitored root path and an optional old file
 * name, which defaults to null when not given.
 */
using System.IO;

namespace FusionMonitoring.Model;

public class MonitorFileSystemEventArgs : FileSystemEventArgs
{
    public string? MonitorPath { get; set; }
    public string? OldFileName { get; set; }

    public MonitorFileSystemEventArgs(WatcherChangeTypes changeType, string? directory, string? name,
        string? monitorPath, string? oldFileName = null)
        : base(changeType, directory!, name!)
    {
        MonitorPath = monitorPath;
        OldFileName = oldFileName;
    }
}

using System;

namespace FusionMonitoring.Model;

/// <summary>
/// One monitored folder, kept in AutoScanJobs.json.
/// </summary>
public class FileMonitorJob
{
    public string Path { get; set; }
    public bool IncludeSubDirectory { get; set; }

    public FileMonitorJob()
    {
    }

    public FileMonitorJob(string path)
    {
        Path = path;
    }

    /// <summary>
    /// True when the folder is this job's folder or lies inside it, without regard to case: with
    /// job C:\Data, C:\Data\Sub is inside and C:\Database is not.
    /// </summary>
    public bool Contains(string folder)
    {
        return (folder.TrimEnd('\\') + "\\").StartsWith(Path.TrimEnd('\\') + "\\", StringComparison.OrdinalIgnoreCase);
    }
}

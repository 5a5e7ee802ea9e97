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
}

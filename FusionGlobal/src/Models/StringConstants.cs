/*
 * Gathers fixed names as compile-time constants: a task name, two mutex names, file and folder
 * names, a command-line parameter and a log file prefix. Because they are const, their values are
 * copied into every assembly that uses them when it is built. Changing one therefore needs those
 * assemblies rebuilt too. The reminder mutex name is built from the main mutex name, so editing
 * the main one changes both.
 */
namespace FusionGlobal.Models;

public class StringConstants
{
    public const string TaskName = "FileFusion";
    public const string FIF_MUTEX_NAME = "Obrotia.FileFusion";
    /// <summary>
    /// Resolves to "Obrotia.FileFusion_Reminder".
    /// </summary>
    public const string FIF_REMINDER_MUTEX_NAME = $"{FIF_MUTEX_NAME}_Reminder";
    public const string AnalyticsHistoryFileName = "AnalyticsHistory.json";
    public const string AutoScanDatabaseFileName = "FileFusionMonitor.db";
    public const string AutoScanConfigurationFileName = "AutoScanJobs.json";
    public const string AutoScanLogFileName = "AutoScan.log";
    public const string BackupFileName = "backup.json";
    public const string BackupFolderName = "Backups";
    public const string BlacklistFileName = "blacklist.json";
    public const string ExpertConfigurationFileName = "ExpertConfiguration.json";
    public const string ExpertConfigurationFileNameV2 = "ExpertConfigurationV2.json";
    public const string FavouriteFolderFileName = "FavouriteFolder.json";
    public const string NetworkDataFileName = "NetworkData.json";
    public const string ReminderParameter = "-remind";
    public const string ScanProcessLogDirectoryName = "Scans";
    public const string ScanProcessLogFilePrefix = "Scan_log";
    public const string VersionRestrictionFileName = "vr.ff";
}

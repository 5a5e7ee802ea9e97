/*
 * Holds one backup file path together with an array of reference paths.
 */
namespace FusionReversion.Models;

public class ExternalReversionEntry
{
    public string BackupFile { get; set; }
    public string[] ReferencePaths { get; set; }
}

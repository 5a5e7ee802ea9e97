/*
 * Holds a backup file path and the reference paths tied to it.
 */
namespace FusionReversion.Models
{
    public class ExternalReversionEntry
    {
        public string BackupFile { get; set; }
        public string[] ReferencePaths { get; set; }
        public ExternalReversionEntry()
        {
        
        }
    }
}

/*
 * Adds creating and removing hardlinks to detection; both return success as a bool, and creation
 * takes the new path before the existing one.
 */
namespace FusionHardlink
{
    public interface IHardlinkManager : IHardlinkDetector
    {
        bool CreateHardlink(string newFilePath, string existingFilePath);
        bool RemoveHardlink(string filePath);
    }
}

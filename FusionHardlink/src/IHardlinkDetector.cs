/*
 * Declares a one-method contract that reports whether a given file path is a hardlink.
 */
namespace FusionHardlink
{
    public interface IHardlinkDetector
    {
        bool IsHardlink(string filePath);
    }
}

/*
 * Five scan locations, numbered implicitly from 0, so Computer is the default value.
 */
namespace FusionGlobal.Enums
{
    public enum ScanLocation
    {
        Computer,

        Drive,

        Folder,

        DefaultLibrary,

        Both
    }
}

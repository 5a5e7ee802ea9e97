/*
 * Cloud storage services whose local sync folders can be located.
 */
namespace CloudProviderHelper.Models
{
    public enum CloudProvider
    {
        OneDrive,
        DropBox,
        OwnCloud,
        GoogleDrive,
        iCloud,
        CreativeClouds
    }
}

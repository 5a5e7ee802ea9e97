using AbLog.Commons.Interfaces;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FusionGlobal.Helper;

public static class NtfsDriveHelper
{
    /// <summary>
    /// The ready drives formatted with NTFS, the only file system that has hard links.
    /// </summary>
    public static IEnumerable<DriveInfo> GetNtfsDrives(IAbLog log)
    {
        var drives = DriveInfo.GetDrives().Where(drive => drive.IsReady && drive.DriveFormat == "NTFS").ToList();
        log?.Info($"NTFS drives: {string.Join(", ", drives.Select(drive => drive.Name))}");
        return drives;
    }
}

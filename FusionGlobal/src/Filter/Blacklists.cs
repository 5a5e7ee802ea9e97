using System;
using System.Linq;

namespace FusionGlobal.Filter;

/// <summary>
/// Paths a scan always leaves out, because linking their files could break Windows or programs.
/// </summary>
public static class Blacklists
{
    /// <summary>
    /// The Windows, program and program data folders.
    /// </summary>
    public static readonly string[] WINDOWS_FOLDER_BLACKLIST = new[]
    {
        Environment.GetFolderPath(Environment.SpecialFolder.Windows),
        Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
        Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
    }.Where(path => path.Length > 0).Distinct().ToArray();

    /// <summary>
    /// Folders NTFS keeps for itself on every drive.
    /// </summary>
    public static readonly string[] NTFS_SYSTEMFILES_BLACKLIST =
    {
        "$Recycle.Bin", "System Volume Information", "$Extend"
    };

    public static readonly string[] OTHER_BLACKLIST =
    {
        "pagefile.sys", "hiberfil.sys", "swapfile.sys", @"\Windows.old\", @"\AppData\Local\Temp\"
    };
}

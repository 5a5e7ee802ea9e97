/*
 * Turns scanned file metadata into a duplicate entry that carries its hashes and monitor path.
 */
using FusionGlobal.Models;

namespace FusionMonitoring.Model;

public class AutoScanDuplicate : Duplicate
{
    public string Name { get; set; }
    public string Path { get; set; }
    public string? MonitorPath { get; set; }
    public string Hash { get; set; }
    public string AccessRightsHash { get; set; }
    public string GroupId { get; set; }

    public static AutoScanDuplicate FromFileMetaData(FileMetaData fileMetaData)
    {
        return new AutoScanDuplicate
        {
            AccessRightsHash = fileMetaData.AccessRightsHash,
            CreatedDate = fileMetaData.CreationTime,
            FilePath = fileMetaData.Path + fileMetaData.Name,
            Hash = fileMetaData.Hash,
            IsSelected = true,
            MonitorPath = fileMetaData.MonitorPath,
            Path = fileMetaData.Path,
            Name = fileMetaData.Name,
            Size = fileMetaData.RealSize.ToString(),
            GroupId = fileMetaData.Name,
        };
    }
}

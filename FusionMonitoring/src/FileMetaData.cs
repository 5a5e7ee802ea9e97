using System;
using System.IO;
using System.Security.AccessControl;
using FusionGlobal.Enums;
using FusionMonitoring.Helper;

namespace FusionMonitoring;

/// <summary>
/// One monitored file as stored in the FileMetaData table. Path is the parent folder and always
/// ends with a separator, so Path + Name is the full path.
/// </summary>
public class FileMetaData
{
    public string Name { get; set; }
    public string Path { get; set; }
    public string MonitorPath { get; set; }
    public long RealSize { get; set; }
    public string Hash { get; set; }
    public DateTime CreationTime { get; set; }
    public DateTime ModificationTime { get; set; }
    public DateTime LastAccessTime { get; set; }
    public string AccessRightsHash { get; set; }
    public FileSecurity AccessRights { get; set; }
    public string FullPath => Path + Name;

    public FileMetaData()
    {
    }

    /// <summary>
    /// Reads the file's size and times and hashes it; Hash stays null when the file can't be read.
    /// </summary>
    public FileMetaData(string fullPath, string parentPath, ComparisonAlgorithm comparisonAlgorithm)
        : this(new FileInfo(fullPath), parentPath)
    {
        (AccessRights, AccessRightsHash, Hash) = FileHashHelper.GetFileHashAndAccessRights(fullPath, comparisonAlgorithm);
    }

    internal FileMetaData(FileInfo fileInfo, string parentPath)
    {
        Name = fileInfo.Name;
        Path = System.IO.Path.EndsInDirectorySeparator(parentPath) ? parentPath : parentPath + System.IO.Path.DirectorySeparatorChar;
        RealSize = fileInfo.Length;
        CreationTime = fileInfo.CreationTime;
        ModificationTime = fileInfo.LastWriteTime;
        LastAccessTime = fileInfo.LastAccessTime;
    }
}

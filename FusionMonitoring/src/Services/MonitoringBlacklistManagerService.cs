using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using FusionGlobal.Enums;
using FusionGlobal.Models;

namespace FusionMonitoring.Services;

/// <summary>
/// The AutoScan blacklist in the monitor database: files that are no longer reported as duplicates.
/// </summary>
public class MonitoringBlacklistManagerService
{
    private readonly StorageService _storageService;

    public MonitoringBlacklistManagerService(StorageService.Factory storageServiceFactory)
    {
        _storageService = storageServiceFactory(StringConstants.AutoScanDatabaseFileName);
    }

    public List<FileMetaData> GetAllBlacklistFiles() => _storageService.GetAllBlacklistFiles();

    /// <summary>
    /// Returns once the entry is stored; the insert runs off the caller's thread so a UI caller
    /// can wait for it.
    /// </summary>
    public void AddFileToBlacklist(FileMetaData file) => Task.Run(() => _storageService.AddToBlacklistAsync(file)).Wait();

    public void DeleteFileFromBlacklist(string name, string path) => _storageService.DeleteFromBlacklist(name, path);

    /// <summary>
    /// Hashes each entry whose file can still be read with the new algorithm. The table ignores a
    /// second row for the same Name and Path, so the entry is deleted and added again.
    /// </summary>
    public void UpdateHashes(ComparisonAlgorithm comparisonAlgorithm)
    {
        foreach (var file in _storageService.GetAllBlacklistFiles() ?? new List<FileMetaData>())
        {
            if (!File.Exists(file.FullPath)) continue;
            var rehashed = new FileMetaData(file.FullPath, file.Path, comparisonAlgorithm) { MonitorPath = file.MonitorPath };
            if (rehashed.Hash == null) continue;
            _storageService.DeleteFromBlacklist(file.Name, file.Path);
            AddFileToBlacklist(rehashed);
        }
    }

    public void ResetBlacklist() => _storageService.DeleteAllBlacklist();
}

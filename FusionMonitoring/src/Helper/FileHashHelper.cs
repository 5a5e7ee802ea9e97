/*
 * Hashes each file's contents and its access rules in parallel and writes both hashes back onto
 * the same FileMetaData objects. ComputeHashes calls GetFileHashAndAccessRights for each entry and
 * collects the successful ones in a concurrent dictionary keyed by full path. The access-rights
 * hash comes from a sorted text form of the file's ACL. Both hashes are stored as lowercase hex
 * strings. Files that cannot be opened or read are left out of the result.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using FusionGlobal.Enums;

namespace FusionMonitoring.Helper;

internal static class FileHashHelper
{
    public static ConcurrentDictionary<string, FileMetaData> ComputeHashes(List<FileMetaData> files,
        ComparisonAlgorithm comparisonAlgorithm)
    {
        var fileMetaDataHashes = new ConcurrentDictionary<string, FileMetaData>();
        var coreCount = Environment.ProcessorCount;
        // Under 100 files the degree is -1, meaning no limit. Otherwise it is one worker per ten
        // files, capped at the core count: 250 files on 8 cores gives min(25, 8) = 8.
        var maxDegreeOfParallelism = files.Count < 100
            ? -1
            : Math.Min(files.Count / 10, coreCount);

        var parallelOptions = new ParallelOptions { MaxDegreeOfParallelism = maxDegreeOfParallelism };

        Parallel.ForEach(files, parallelOptions, metaData =>
        {
            var (accessRights, accessRightsHash, hash) =
                GetFileHashAndAccessRights(metaData.FullPath, comparisonAlgorithm);

            // A null hash means GetFileHashAndAccessRights failed, so the entry is skipped and its
            // metadata stays unchanged.
            if (string.IsNullOrEmpty(hash)) return;
            metaData.Hash = hash;
            metaData.AccessRights = accessRights;
            metaData.AccessRightsHash = accessRightsHash;

            // The indexer overwrites, so entries sharing a FullPath end up as one, whichever
            // thread writes last.
            fileMetaDataHashes[metaData.FullPath] = metaData;
        });

        return fileMetaDataHashes;
    }

    public static (FileSecurity AccessRights, string AccessRightsHash, string Hash) GetFileHashAndAccessRights(
        string filePath, ComparisonAlgorithm comparisonAlgorithm)
    {
        try
        {
            // FileShare.Read lets other readers open the file while it is being hashed but refuses
            // writers.
            using var fileStream =
                new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);

            var accessRights = new FileInfo(filePath).GetAccessControl();
            var accessRightsHash = GetSortedAccessRightsHash(filePath);

            using HashAlgorithm hashAlgorithm = comparisonAlgorithm switch
            {
                ComparisonAlgorithm.SHA1 => SHA1.Create(),
                ComparisonAlgorithm.SHA256 => SHA256.Create(),
                ComparisonAlgorithm.SHA512 => SHA512.Create(),
                ComparisonAlgorithm.MD5 => MD5.Create(),
                _ => SHA256.Create()
            };

            var hashArray = hashAlgorithm.ComputeHash(fileStream);
            return (accessRights, ByteArrayToHexString(accessRightsHash), ByteArrayToHexString(hashArray));
        }
        catch (Exception)
        {
            // Any exception, such as a missing file or denied access, becomes three nulls, which
            // ComputeHashes treats as a skip.
            return (null, null, null);
        }
    }

    private static string ByteArrayToHexString(byte[] bytes)
    {
        var sb = new StringBuilder(bytes.Length * 2);
        foreach (var b in bytes)
        {
            // Each byte becomes two lowercase hex digits, so 0x0A becomes "0a" and a SHA-256
            // digest becomes 64 characters.
            sb.AppendFormat("{0:x2}", b);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Rules are sorted by SID, then by rights and then by allow or deny, so files with the same
    /// rules in a different ACL order produce the same hash.
    /// </summary>
    private static byte[] GetSortedAccessRightsHash(string filePath)
    {
        var accessRules = new FileInfo(filePath).GetAccessControl()
            .GetAccessRules(true, true, typeof(System.Security.Principal.SecurityIdentifier))
            .Cast<FileSystemAccessRule>()
            .OrderBy(r => r.IdentityReference.Value)
            .ThenBy(r => r.FileSystemRights)
            .ThenBy(r => r.AccessControlType)
            .ToList();

        var sb = new StringBuilder();
        foreach (var rule in accessRules)
        {
            // Each rule becomes one SID:rights:type line, and the true, true arguments include
            // both explicit and inherited rules.
            sb.AppendLine($"{rule.IdentityReference.Value}:{rule.FileSystemRights}:{rule.AccessControlType}");
        }

        using var sha256 = SHA256.Create();
        return sha256.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString()));
    }
}

using AbLog.Commons.Interfaces;
using FusionComparison.Interfaces;
using FusionGlobal.Enums;
using FusionGlobal.Interfaces;
using FusionGlobal.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace FusionComparison.Services
{
    /// <summary>
    /// Compares the content of files of one size. Bit and Bitwise compare byte by byte; MD5, SHA1
    /// and SHA512 hash with that algorithm; every other algorithm hashes with SHA-256.
    /// </summary>
    public class FileComparisonService : IFileComparisonService
    {
        private IAbLog log;

        /// <summary>
        /// Percent of the current bulk compared.
        /// </summary>
        public delegate void ProgressUpdateEvent(int progress);

        public event ProgressUpdateEvent ProgressUpdated;

        public FusionConfiguration Config { get; set; }

        public void SetLogger(IAbLog customLog)
        {
            log = customLog;
        }

        /// <summary>
        /// Each key is the first file of a content; its list holds the later files with the same
        /// content. Files that cannot be read are left out.
        /// </summary>
        public Dictionary<FileInfo, List<FileInfo>> CompareBulkFiles(FileInfo[] bulk, ComparisonAlgorithm algorithm, ICancellationStatusProvider cancellationStatusProvider)
        {
            var result = new Dictionary<FileInfo, List<FileInfo>>();
            var hashes = new Dictionary<FileInfo, string>();
            for (var i = 0; i < bulk.Length && !cancellationStatusProvider.CancellationPending; i++)
            {
                try
                {
                    var original = result.Keys.FirstOrDefault(x => IsEqual(x, bulk[i], algorithm, hashes));
                    if (original == null)
                    {
                        // Only a file that opens becomes a key, so an unreadable one cannot hide
                        // the later files of its content.
                        using (bulk[i].OpenRead()) { }
                        result.Add(bulk[i], new List<FileInfo>());
                    }
                    else
                    {
                        result[original].Add(bulk[i]);
                    }
                }
                catch (Exception ex)
                {
                    log?.Error("Could not compare " + bulk[i].FullName, ex);
                }

                ProgressUpdated?.Invoke((i + 1) * 100 / bulk.Length);
            }

            return result;
        }

        private static bool IsEqual(FileInfo a, FileInfo b, ComparisonAlgorithm algorithm, Dictionary<FileInfo, string> hashes)
        {
            if (algorithm == ComparisonAlgorithm.Bit || algorithm == ComparisonAlgorithm.Bitwise)
            {
                using var streamA = a.OpenRead();
                using var streamB = b.OpenRead();
                var bufferA = new byte[81920];
                var bufferB = new byte[81920];
                int read;
                while ((read = streamA.Read(bufferA, 0, bufferA.Length)) > 0)
                {
                    if (streamB.ReadAtLeast(bufferB.AsSpan(0, read), read, false) != read || !bufferA.AsSpan(0, read).SequenceEqual(bufferB.AsSpan(0, read)))
                    {
                        return false;
                    }
                }

                return streamB.ReadByte() == -1;
            }

            return Hash(a, algorithm, hashes) == Hash(b, algorithm, hashes);
        }

        private static string Hash(FileInfo file, ComparisonAlgorithm algorithm, Dictionary<FileInfo, string> hashes)
        {
            if (!hashes.TryGetValue(file, out var hash))
            {
                using HashAlgorithm hashAlgorithm = algorithm switch
                {
                    ComparisonAlgorithm.MD5 => MD5.Create(),
                    ComparisonAlgorithm.SHA1 => SHA1.Create(),
                    ComparisonAlgorithm.SHA512 => SHA512.Create(),
                    _ => SHA256.Create()
                };
                using var stream = file.OpenRead();
                hash = Convert.ToHexString(hashAlgorithm.ComputeHash(stream));
                hashes[file] = hash;
            }

            return hash;
        }
    }
}

// Stand-in for the AbMft library (formerly named NorlaVex), which reads the NTFS master file table
// of a volume. This stand-in walks the directory tree below the given root instead and returns
// the same entries: every file and folder, hidden and system ones included, reparse points not
// followed.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Enumeration;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using AbMft.FileSystemScanner;

namespace AbMft.FileSystemScanner
{
    public enum IncludeType
    {
        File,
        Directory,
    }

    public class FileEntry
    {
        public string Name { get; set; }

        /// <summary>
        /// The folder that holds the entry, ending with a separator.
        /// </summary>
        public string Path { get; set; }

        public string FullPath => Path + Name;

        public long RealSize { get; set; }

        /// <summary>
        /// The walk reads each file's length, so this equals RealSize.
        /// </summary>
        public long AllocatedSize { get; set; }

        public IncludeType FileType { get; set; }
    }
}

namespace AbMft
{
    /// <summary>
    /// Walks one tree and returns its entries, each file once.
    /// </summary>
    internal static class TreeWalker
    {
        private static readonly EnumerationOptions _options = new()
        {
            RecurseSubdirectories = true,
            IgnoreInaccessible = true,
            AttributesToSkip = 0,
        };

        /// <summary>
        /// "C", "C:" and "C:\" all name the root of drive C.
        /// </summary>
        internal static string DriveRoot(string drive)
        {
            if (drive.Length <= 2 && char.IsLetter(drive[0]))
            {
                return drive[0] + ":" + Path.DirectorySeparatorChar;
            }

            return drive;
        }

        internal static IEnumerable<FileEntry> Walk(string folder, bool ignoreDuplicatedFileIds)
        {
            if (!Directory.Exists(folder))
            {
                throw new DirectoryNotFoundException(folder);
            }

            var entries = new FileSystemEnumerable<FileEntry>(folder, ToEntry, _options)
            {
                ShouldRecursePredicate = (ref FileSystemEntry e) => (e.Attributes & FileAttributes.ReparsePoint) == 0,
            };

            if (!ignoreDuplicatedFileIds || !OperatingSystem.IsWindows())
            {
                return entries;
            }

            var seen = new HashSet<(uint, uint, uint)>();
            return entries.Where(e => e.FileType != IncludeType.File || FileId(e.FullPath) is not { } id || seen.Add(id));
        }

        private static FileEntry ToEntry(ref FileSystemEntry e)
        {
            var directory = e.Directory.ToString();
            return new FileEntry
            {
                Name = e.FileName.ToString(),
                Path = Path.EndsInDirectorySeparator(directory) ? directory : directory + Path.DirectorySeparatorChar,
                RealSize = e.IsDirectory ? 0 : e.Length,
                AllocatedSize = e.IsDirectory ? 0 : e.Length,
                FileType = e.IsDirectory ? IncludeType.Directory : IncludeType.File,
            };
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct ByHandleFileInformation
        {
            public uint FileAttributes;
            public long CreationTime, LastAccessTime, LastWriteTime;
            public uint VolumeSerialNumber, FileSizeHigh, FileSizeLow, NumberOfLinks, FileIndexHigh, FileIndexLow;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetFileInformationByHandle(SafeFileHandle file, out ByHandleFileInformation information);

        /// <summary>
        /// Volume and file index, which all hard links of one file share; null for a file that
        /// cannot be opened, which is then kept.
        /// </summary>
        private static (uint, uint, uint)? FileId(string path)
        {
            try
            {
                using var handle = File.OpenHandle(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                if (GetFileInformationByHandle(handle, out var info))
                {
                    return (info.VolumeSerialNumber, info.FileIndexHigh, info.FileIndexLow);
                }
            }
            catch (Exception)
            {
            }

            return null;
        }
    }

    public class DriveScanner : IDisposable
    {
        public bool IgnoreDuplicatedFileIds { get; set; }

        /// <summary>
        /// Every ready fixed NTFS drive.
        /// </summary>
        public List<FileEntry> ScanAll()
        {
            return DriveInfo.GetDrives()
                            .Where(d => d.IsReady && d.DriveType == DriveType.Fixed && d.DriveFormat == "NTFS")
                            .SelectMany(d => ScanEnumerable(d.Name))
                            .ToList();
        }

        public IEnumerable<FileEntry> ScanEnumerable(string drive)
        {
            return TreeWalker.Walk(TreeWalker.DriveRoot(drive), IgnoreDuplicatedFileIds);
        }

        public void Dispose()
        {
        }
    }

    public class NtfsScanner : IDisposable
    {
        /// <summary>
        /// Starting capacity of the result list.
        /// </summary>
        public static int MinCapacity { get; set; } = 100;

        public bool IgnoreDuplicatedFileIds { get; set; }

        /// <summary>
        /// The entries below a folder of the drive; the path may be the full path or the part after
        /// the drive.
        /// </summary>
        public List<FileEntry> Scan(string drive, string path)
        {
            var folder = Path.IsPathFullyQualified(path) ? path : Path.Join(TreeWalker.DriveRoot(drive), path.TrimStart('\\', '/'));
            var result = new List<FileEntry>(MinCapacity);
            result.AddRange(TreeWalker.Walk(folder, IgnoreDuplicatedFileIds));
            return result;
        }

        public void Dispose()
        {
        }
    }
}

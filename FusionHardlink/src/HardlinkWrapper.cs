using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using AbLog.Commons.Interfaces;
using Microsoft.Win32.SafeHandles;

namespace FusionHardlink
{
    /// <summary>
    /// NTFS hard links through kernel32 (Windows only): creates a link, reads a file's link count
    /// and deletes one name of a file.
    /// </summary>
    public class HardlinkWrapper : IHardlinkManager
    {
        private readonly IAbLog log;

        public HardlinkWrapper(IAbLog log)
        {
            this.log = log;
        }

        public bool CreateHardlink(string newFilePath, string existingFilePath)
        {
            if (CreateHardLinkW(newFilePath, existingFilePath, IntPtr.Zero))
                return true;

            log?.Warn("Hardlink " + newFilePath + " -> " + existingFilePath + " failed: " + new Win32Exception(Marshal.GetLastWin32Error()).Message);
            return false;
        }

        /// <summary>
        /// True when the file has more than one name. A missing or unreadable file gives false.
        /// </summary>
        public bool IsHardlink(string filePath)
        {
            try
            {
                using (SafeFileHandle handle = File.OpenHandle(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                {
                    return GetFileInformationByHandle(handle, out ByHandleFileInformation info) && info.NumberOfLinks > 1;
                }
            }
            catch (Exception ex)
            {
                log?.Debug("Link count of " + filePath + " not readable: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Deletes this one name; the file's other names keep the data.
        /// </summary>
        public bool RemoveHardlink(string filePath)
        {
            File.Delete(filePath);
            return !File.Exists(filePath);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct ByHandleFileInformation
        {
            public uint FileAttributes;
            public FILETIME CreationTime;
            public FILETIME LastAccessTime;
            public FILETIME LastWriteTime;
            public uint VolumeSerialNumber;
            public uint FileSizeHigh;
            public uint FileSizeLow;
            public uint NumberOfLinks;
            public uint FileIndexHigh;
            public uint FileIndexLow;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CreateHardLinkW(string lpFileName, string lpExistingFileName, IntPtr lpSecurityAttributes);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetFileInformationByHandle(SafeFileHandle hFile, out ByHandleFileInformation lpFileInformation);
    }
}

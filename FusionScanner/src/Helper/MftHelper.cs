/*
 * Runs file-system scans through the AbMft library and returns the entries as lists. Whole-machine
 * and single-drive scans go through a DriveScanner, folder scans through an NtfsScanner, and each
 * operation also has a variant that keeps only entries whose FileType is File. Folder paths are
 * split into a drive root and a path below it before they are handed to the NtfsScanner.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AbMft;
using AbMft.FileSystemScanner;

namespace FusionScanner.Helper
{
    public class MftHelper
    {
        private DriveScanner mftScanner;
        private NtfsScanner ntfsScanner;

        public MftHelper()
        {
            this.mftScanner = new DriveScanner();
            this.ntfsScanner = new NtfsScanner();

            this.mftScanner.IgnoreDuplicatedFileIds = true;

            // MinCapacity is set on the type rather than the instance, so each new MftHelper sets
            // it again for every NtfsScanner.
            NtfsScanner.MinCapacity = 100000;
            this.ntfsScanner.IgnoreDuplicatedFileIds = true;
        }

        public List<FileEntry> ScanAllEntries()
        {
            return this.mftScanner.ScanAll(true, false);
        }

        public List<FileEntry> ScanAllFileEntries()
        {
            return FilterForOnlyFiles(this.mftScanner.ScanAll(true, false));
        }

        public List<FileEntry> ScanDriveEntries(string drive)
        {
            return this.mftScanner.ScanEnumerable(drive).ToList();
        }

        public List<FileEntry> ScanDriveFileEntries(string drive)
        {
            return FilterForOnlyFiles(this.mftScanner.ScanEnumerable(drive).ToList());
        }

        public List<FileEntry> ScanFolderEntries(string folderPath)
        {
            var dirInfo = new DirectoryInfo(folderPath);
            var root = dirInfo.Root.FullName;

            // For "C:\Data" the root is "C:\" (length 3), so Substring(2) passes "\Data" below
            // root "C:\".
            return this.ntfsScanner.Scan(root, folderPath.Substring(root.Length - 1));
        }

        public List<FileEntry> ScanFolderFileEntries(string folderPath)
        {
            var dirInfo = new DirectoryInfo(folderPath);
            // Only the drive letter is kept here, e.g. "C" from "C:\", and it serves both the
            // folder scan and the fallback.
            var root = dirInfo.Root.FullName.Substring(0, 1);

            try
            {
                // For "C:\Data", Substring(2, 5) gives "\Data".
                return FilterForOnlyFiles(this.ntfsScanner.Scan(root, folderPath.Substring(2, folderPath.Length - 2)));
            }
            catch (System.Exception)
            {
                // On any exception from the folder scan, the whole drive is scanned and entries
                // are kept whose FullPath begins with folderPath, ignoring case.
                return ScanDriveFileEntries(root).Where(s => s.FullPath.StartsWith(folderPath, System.StringComparison.OrdinalIgnoreCase)).ToList();
            }
        }

        private List<FileEntry> FilterForOnlyFiles(List<FileEntry> entries)
        {
            return entries.Where(x => x.FileType == FileType.File).ToList();
        }
    }
}

using AbMft;
using AbMft.FileSystemScanner;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FusionGlobal.Helper;

public static class MftHelper
{
    /// <summary>
    /// Default minimum Capacity value is 100
    /// </summary>
    static MftHelper()
    {
        // Runs once before the first use of any MftHelper member and raises the scanner's starting
        // capacity from 100 to 100000.
        NtfsScanner.MinCapacity = 100000;
    }

    /// <summary>
    /// Scans drives for all file/directories.     
    /// </summary>
    /// <returns></returns>
    public static IEnumerable<FileEntry> ScanAllEntries()
    {    // here we use DriveScanner, because some files are not accessible for the NTFSScanner
        using DriveScanner scanner = new()
        {
            IgnoreDuplicatedFileIds = true,
        };

        // If ScanAll yields lazily, the scanner is disposed on return, before the caller
        // enumerates the result.
        return scanner.ScanAll();

    }

    /// <summary>
    /// Scans drives for all files.     
    /// </summary>
    /// <returns></returns>
    public static IEnumerable<FileEntry> ScanAllFileEntries()
    {
        var entries = ScanAllEntries();

        return entries.FilterForOnlyFiles();
    }

    /// <summary>
    /// Scans a drive for files and folder entries
    /// </summary>
    /// <param name="drive"></param>
    /// <returns></returns>
    public static IEnumerable<FileEntry> ScanDriveEntries(string drive)
    {
        using DriveScanner scanner = new()
        {
            IgnoreDuplicatedFileIds = true,
        };
        return scanner.ScanEnumerable(drive).ToList();
    }

    /// <summary>
    /// Scans all files on a drive
    /// </summary>
    /// <param name="drive"></param>
    /// <returns></returns>
    public static IEnumerable<FileEntry> ScanDriveFileEntries(string drive)
    {
        return ScanDriveEntries(drive).FilterForOnlyFiles();
    }

    /// <summary>
    /// Scans a folder for files and folder entries.
    /// </summary>
    /// <param name="folderPath"></param>
    /// <returns></returns>
    public static IEnumerable<FileEntry> ScanFolderEntries(string folderPath)
    {
        DirectoryInfo directory = new(folderPath);
        // For "C:\Data" the root is "C:\", and that root is passed as the drive to scan, with
        // "\Data" as the path on it, since the scanner rejects a path that includes the drive.
        var drive = directory.Root.FullName;

        using NtfsScanner ntfsScanner = new()
        {
            IgnoreDuplicatedFileIds = true,
        };
        // Entries whose names contain "~" are replaced with their long names as they are
        // enumerated.
        return ntfsScanner.Scan(drive, folderPath.Substring(drive.Length - 1)).FixShortNames();
    }

    /// <summary>
    /// Scans all files found in a folder and all subfolder.
    /// Yikes, is a broken empty result when wanting to scan a folder while no administrator rights are given (scan all)
    /// </summary>
    /// <param name="folderPath"></param>
    /// <returns></returns>
    public static IEnumerable<FileEntry> ScanFolderFileEntries(string folderPath, bool includeSubFolders = true)
    {
        DirectoryInfo directory = new(folderPath);

        // A trailing separator is added so that "C:\Data" does not also match "C:\Data2" in the
        // prefix filter of the fallback.
        if (!folderPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            folderPath = folderPath + Path.DirectorySeparatorChar;

        // Gives only the drive letter, for example "C" from "C:\".
        var normalisedDriveLetter = directory.Root.FullName.Substring(0, 1);

        try
        {
            using NtfsScanner scanner = new()
            {
                IgnoreDuplicatedFileIds = true,
            };

            // second parameter of scan method is prefix of path which can be used else you will get an Argumentexception like "Second path fragment must not be a drive or UNC name." 
            // https://stackoverflow.com/questions/1755911/dotnettutorials-argumentexception-second-path-fragment-must-not-be-a-drive-or-u
            if (includeSubFolders)
                return scanner.Scan(normalisedDriveLetter, folderPath.Substring(directory.Root.FullName.Length - 1)).FilterForOnlyFiles().FixShortNames();
            else
                return scanner.Scan(normalisedDriveLetter, folderPath.Substring(directory.Root.FullName.Length - 1)).FilterOnlyCurrentFolderFiles(folderPath).FixShortNames();
        }
        catch
        {   // Fallback to scanning the complete drive an filter for all files which are inside the current file path.
            // The fallback scans the whole drive and keeps only the files under folderPath,
            // compared without regard to case.
            return ScanDriveFileEntries(normalisedDriveLetter).Where(s => s.FullPath.StartsWith(folderPath, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// Replaces the short name of the entries with the full name
    /// </summary>
    /// <param name="files"></param>
    /// <returns></returns>
    public static IEnumerable<FileEntry> FixShortNames(this IEnumerable<FileEntry> files)
    {
        foreach (var file in files)
        {
            // "~" marks a possible 8.3 short name; FileInfo is used to expand it, which touches
            // the file system for each such entry.
            if (file.Name.Contains("~"))
            {
                FileInfo fileInfo = new(file.FullPath);
                file.Name = Path.GetFileName(fileInfo.FullName);
            }

            yield return file;
        }
    }

    /// <summary>
    /// converts the given folder path to a lower case drive letter followed by the path without the drive
    /// </summary>
    /// <param name="folderPath"></param>
    /// <returns></returns>
    public static string NormaliseFolderPath(string folderPath)
    {
        // strip the drive letter: "Y:" since .EndsWith(Path.VolumeSeparatorChar) does not seem to work
        var path = folderPath.Substring(2, folderPath.Length - 2);

        DirectoryInfo directory = new(folderPath);
        var normalisedDriveLetter = directory.Root.FullName.Substring(0, 1);
        // lower case since this is how (automated app) comparisons will be done later 
        normalisedDriveLetter = normalisedDriveLetter.ToLower();

        if (normalisedDriveLetter.EndsWith(Path.VolumeSeparatorChar + ""))
        {
            // We might get as root folder: Y:\, but in the database we query we need to have Y: ... do it like this
            normalisedDriveLetter = normalisedDriveLetter.Remove(normalisedDriveLetter.Length - 1, 1);
        }

        // With the letter lowercased this test matches only when path itself starts with "y:", so
        // the drive is almost always prefixed again.
        if (!path.StartsWith(normalisedDriveLetter + Path.VolumeSeparatorChar))
            return normalisedDriveLetter + Path.VolumeSeparatorChar + path;

        return path;
    }

    /// <summary>
    /// Returns only the entries that are files.
    /// </summary>
    /// <param name="entries"></param>
    /// <returns></returns>
    private static IEnumerable<FileEntry> FilterForOnlyFiles(this IEnumerable<FileEntry> entries)
    {
        return entries.Where(x => x.FileType == IncludeType.File);
    }

    private static IEnumerable<FileEntry> FilterOnlyCurrentFolderFiles(this List<FileEntry> entries, string folderPath)
    {
        if (!folderPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            folderPath = folderPath + Path.DirectorySeparatorChar;

        // Keeps only files whose Path equals the folder exactly, compared without regard to case,
        // which drops files in subfolders.
        return entries.Where(x => x.FileType == IncludeType.File && x.Path.Equals(folderPath, StringComparison.OrdinalIgnoreCase));
    }
}

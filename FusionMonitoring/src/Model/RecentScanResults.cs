/*
 * Records one scan of a folder: the files found, and a scan time that defaults to the local time
 * at construction.
 */
using System;
using System.Collections.Generic;

namespace FusionMonitoring.Model;

public class RecentScanResults
{
    public List<FileMetaData> SearchList { get; set; }
    public DateTime ScanTime { get; set; } = DateTime.Now;
    public string FolderPath { get; }

    public RecentScanResults(string folderPath)
    {
        this.FolderPath = folderPath;
    }
}

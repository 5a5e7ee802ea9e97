/*
 * Wraps a DriveInfo for drive selection, adding a selection flag, a display name and a translated
 * utilization percentage.
 */
using System.IO;
using AbLanguage.Interface;

namespace FileFusion.Model;

public class FusionDrive
{
    private readonly ILanguage _language;

    public FusionDrive(ILanguage language,
                       DriveInfo drive,
                       bool isSelected)
    {
        _language = language;

        Drive = drive;
        IsSelected = isSelected;
    }

    public DriveInfo Drive { get; set; }

    public string AllocationInformation
    {
        get
        {
            string utilizationTranslation = AbDefault.AbstractApplication.Language.GetTranslation("FileFusion.DriveSelection.Utilization");
            // This integer arithmetic on longs truncates before the result becomes a double. With
            // 250 free of 1000 total, it computes 100*250/1000 = 25, so "75%" is shown.
            double percentAllocated = 100 - (100 * Drive.TotalFreeSpace / Drive.TotalSize);
            return $"{utilizationTranslation}: {percentAllocated}%";
        }
    }

    public bool IsSelected { get; set; }

    public override string ToString()
    {
        // Reading VolumeLabel can throw, so this falls back to the default type-name text.
        try
        {
            return Drive.Name + " " + Drive.VolumeLabel;
        }
        catch
        {
            return base.ToString();
        }
    }

    public delegate FusionDrive Factory(DriveInfo drive, bool isSelected);
}

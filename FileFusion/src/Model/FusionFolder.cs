/*
 * Describes a folder with selection, favourite and blacklist flags. Only IsSelected goes through
 * SetProperty; the other flags are plain properties.
 */
using System.IO;
using System.Text.Json.Serialization;
using FusionGlobal.Models;

namespace FileFusion.Model;

public class FusionFolder : BaseModel
{
    private bool _isSelected;

    /// <summary>
    /// Info is built only in the constructor and is not serialized, so a later change to Path
    /// leaves it pointing at the old folder.
    /// </summary>
    [JsonIgnore]
    public DirectoryInfo Info { get; private set; }

    public string Path { get; set; }

    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }

    public bool IsFavourite { get; set; }

    public bool IsBlacklisted { get; set; }

    public FusionFolder(string path, bool isSelected = false, bool isFavourite = false, bool isBlacklisted = false)
    {
        Path = path;
        Info = new DirectoryInfo(Path);
        IsSelected = isSelected;
        IsFavourite = isFavourite;
        IsBlacklisted = isBlacklisted;
    }
}

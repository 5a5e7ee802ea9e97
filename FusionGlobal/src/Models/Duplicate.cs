using System;

namespace FusionGlobal.Models;

/// <summary>
/// One file of a duplicate block.
/// </summary>
public class Duplicate : BaseModel
{
    private string _filePath;
    private bool _isSelected;
    private DateTime _createdDate;
    private string _size;

    public string FilePath
    {
        get => _filePath;
        set => SetProperty(ref _filePath, value);
    }

    /// <summary>
    /// Only selected files are linked.
    /// </summary>
    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }

    public DateTime CreatedDate
    {
        get => _createdDate;
        set => SetProperty(ref _createdDate, value);
    }

    public string Size
    {
        get => _size;
        set => SetProperty(ref _size, value);
    }
}

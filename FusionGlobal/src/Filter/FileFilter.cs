/*
 * A bindable filter model: every setter goes through SetProperty, so views bound to the type,
 * selection or extension list see each change.
 */
using FusionGlobal.Enums;
using FusionGlobal.Models;
using System.Collections.ObjectModel;

namespace FusionGlobal.Filter;

/// <summary>
/// A group of file extensions a scan is limited to.
/// </summary>
public class FileFilter : BaseModel
{
    private FilterType _filterType;
    private bool _isSelected;
    /// <summary>
    /// Starts as an empty collection, so a filter built without extensions has none rather than
    /// null.
    /// </summary>
    private ObservableCollection<FileExtension> _fileExtensions = new ObservableCollection<FileExtension>();

    public FilterType FilterType
    {
        get => _filterType;
        set => SetProperty(ref _filterType, value);
    }

    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }

    public ObservableCollection<FileExtension> FileExtensions
    {
        get => _fileExtensions;
        set => SetProperty(ref _fileExtensions, value);
    }
}

using AbLanguage.Interface;
using FusionGlobal.Enums;
using FusionGlobal.Filter;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace FusionGlobal.Helper;

/// <summary>
/// Builds the preset file filters. Each call returns new objects, so callers may change them.
/// </summary>
public static class FilterHelper
{
    public static string[] Images => FilterList.IMAGES;

    public static string[] Documents => FilterList.DOCUMENTS;

    /// <summary>
    /// The filter of the type with its preset extensions (none for Custom and All); the filter and
    /// its extensions start selected when isSelected is true. The filters carry no display text,
    /// so the language is not read.
    /// </summary>
    public static FileFilter GetFilter(FilterType filterType, ILanguage language = null, bool isSelected = false)
    {
        var extensions = filterType switch
        {
            FilterType.Image => FilterList.IMAGES,
            FilterType.Document => FilterList.DOCUMENTS,
            FilterType.Media => FilterList.AUDIOS_VIDEOS,
            _ => Array.Empty<string>()
        };

        return new FileFilter
        {
            FilterType = filterType,
            IsSelected = isSelected,
            FileExtensions = new ObservableCollection<FileExtension>(extensions.Select(extension => new FileExtension(extension, isSelected)))
        };
    }

    /// <summary>
    /// Image, document, media and an empty custom filter.
    /// </summary>
    public static List<FileFilter> GetAllFilters(ILanguage language, bool isSelected)
    {
        return new[] { FilterType.Image, FilterType.Document, FilterType.Media, FilterType.Custom }
            .Select(filterType => GetFilter(filterType, language, isSelected))
            .ToList();
    }
}

/*
 * Holds persisted raw statistics. The two ignored string properties are recomputed on every read,
 * from the selected language's culture and from DataSizeStringHelper.
 */
using System;
using System.Text.Json.Serialization;
using FileFusion.Helpers;

namespace FileFusion.Model;

public class GeneralStatistics
{
    public long FreedSpace { get; set; }

    public long FilesFused { get; set; }

    public DateTime LatestFusing { get; set; }

    [JsonIgnore]
    public string LatestFusingString => LatestFusing.ToString("g", AbDefault.AbstractApplication.Language.SelectedLanguage.CultureInfo);

    [JsonIgnore]
    public string FreedSpaceString => DataSizeStringHelper.GetStringForDataSize(FreedSpace);
}

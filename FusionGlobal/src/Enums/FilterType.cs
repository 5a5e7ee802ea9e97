namespace FusionGlobal.Enums;

/// <summary>
/// Kind of a file filter. Media (2) and Custom (5) keep the numbers the old
/// ExpertConfiguration.json stored.
/// </summary>
public enum FilterType
{
    Image = 0,
    Document = 1,
    Media = 2,
    All = 3,
    Custom = 5
}

namespace FusionGlobal.Enums;

/// <summary>
/// The expandable sections of the expert settings, remembered when open.
/// </summary>
public enum ExpertSettingsExpander
{
    Search,
    FileType,
    Blacklist
}

namespace FileFusion.Model.Enum
{
    /// <summary>
    /// Sections of the settings page
    /// </summary>
    public enum SettingItem
    {
        General,
        AutoScan,
        Advanced
    }
}

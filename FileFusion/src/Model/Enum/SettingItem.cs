namespace FileFusion.Model.Enum
{
    /// <summary>
    /// Sections of the settings view
    /// </summary>
    public enum SettingItem
    {
        General,
        AutoScan,
        Advanced
    }
}

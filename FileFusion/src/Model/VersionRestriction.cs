using System.Text.Json.Serialization;

namespace FileFusion.Model;

/// <summary>
/// Persisted savings-limit state tied to a version number.
/// </summary>
public class VersionRestriction
{
    public double RestrictedVersion { get; set; }
    public long CumulatedSavings { get; set; }
    public long OffsetSavings { get; set; }

    /// <summary>
    /// Set by VersionRestrictionHelper from the savings limit; not stored.
    /// </summary>
    [JsonIgnore]
    public bool IsExpired { get; set; }
}

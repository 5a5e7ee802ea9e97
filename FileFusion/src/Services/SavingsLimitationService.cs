using System;
using System.IO;
using AbCommons.Helper;
using AbCommons.Models;
using FileFusion.Interfaces;
using FileFusion.Model;
using FusionGlobal.Models;

namespace FileFusion.Services;

/// <summary>
/// Keeps the trial's <see cref="VersionRestriction"/> in vr.ff (plain JSON) under the
/// application's LocalAppData folder, and limits the savings to <see cref="Limit"/>.
/// </summary>
public class SavingsLimitationService : ISavingsLimitationService
{
    /// <summary>
    /// 1 GB (1024^3 bytes) of savings in the trial.
    /// </summary>
    public const long Limit = 1024L * 1024 * 1024;

    private readonly string _filePath;
    private readonly VersionRestriction _restriction;

    public long CumulatedSavings => _restriction.CumulatedSavings + _restriction.OffsetSavings;

    public long OffsetSavings => _restriction.OffsetSavings;

    public long SavingLimit => Limit;

    /// <summary>
    /// The limit is a constant of this build, so it is never increased while the program runs.
    /// </summary>
    public event Action<VersionComparisonResult, double> OnLimitReset;

    /// <summary>
    /// The state as read from vr.ff, for the old readers.
    /// </summary>
    public VersionRestriction Restriction => _restriction;

    public SavingsLimitationService(AppInformation appInformation)
    {
        _filePath = Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInformation), StringConstants.VersionRestrictionFileName);
        _restriction = File.Exists(_filePath)
            ? SerializationHelper.JsonDeserializeFromFile<VersionRestriction>(_filePath) ?? new VersionRestriction()
            : new VersionRestriction();
    }

    public void AddSavings(long savings)
    {
        _restriction.CumulatedSavings += savings;
        Save();
    }

    public void LimitVersion(double limitedVersion)
    {
        // Once the savings passed the limit, the state stays bound to the version it was
        // reached with.
        if (CumulatedSavings <= SavingLimit)
        {
            _restriction.RestrictedVersion = limitedVersion;
            Save();
        }
    }

    private void Save()
    {
        SerializationHelper.JsonSerializeToFile(_restriction, _filePath);
    }
}

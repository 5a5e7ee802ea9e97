using AbDefault;
using FileFusion.Interfaces;
using FileFusion.Model;
using FileFusion.Services;

namespace FileFusion.Helper;

/// <summary>
/// Old reader of the trial state: reads vr.ff through <see cref="SavingsLimitationService"/>.
/// </summary>
public class VersionRestrictionHelper
{
    public VersionRestriction getVersionRestriction()
    {
        var service = new SavingsLimitationService(AbstractApplication.AppInformation);
        var restriction = service.Restriction;
        restriction.IsExpired = service.IsLimitExceeded();
        return restriction;
    }
}

/*
 * Checks SavingsLimitationService, which keeps the trial's accumulated savings and restricted
 * version in vr.ff under a unique temporary folder. Every NewService call reloads that file, so a
 * fresh instance shows what was persisted.
 */
using System;
using System.IO;
using AbCommons.Models;
using FileFusion.Interfaces;
using FileFusion.Services;
using Xunit;

namespace FileFusion.Tests;

/// <summary>
/// The trial's savings limit, through vr.ff in a temporary folder.
/// </summary>
public class SavingsLimitationTests : IDisposable
{
    /// <summary>
    /// The "N" format gives 32 hex digits without hyphens, making the folder unique per test
    /// instance.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "ff-trial-" + Guid.NewGuid().ToString("N"));

    // The LocalAppData path is LocalAppData/Company/Application: a rooted company folder puts
    // vr.ff under the temporary folder.
    private AppInformation AppInfo => new AppInformation { CompanyName = _folder, ApplicationName = "FileFusion" };

    public void Dispose()
    {
        // Dispose removes vr.ff with its folder, so no state leaks into another test.
        if (Directory.Exists(_folder))
        {
            Directory.Delete(_folder, true);
        }
    }

    private SavingsLimitationService NewService() => new SavingsLimitationService(AppInfo);

    [Fact]
    public void SavingsUpToTheLimitAreAllowedAndOneByteMoreExceedsIt()
    {
        var service = NewService();
        Assert.True(service.IsLimited());

        // Savings stop at SavingLimit - 1 here. One more byte reaches exactly the limit, which is
        // still allowed with 1.0 reached. A second byte passes the limit, so asking about 2 bytes
        // already reports an excess.
        service.AddSavings(service.SavingLimit - 1);
        Assert.False(service.IsLimitExceeded());
        Assert.True(service.WouldExceedLimit(2));

        service.AddSavings(1);
        Assert.False(service.IsLimitExceeded());
        Assert.Equal(1.0, service.GetPercentReached());

        service.AddSavings(1);
        Assert.True(service.IsLimitExceeded());
    }

    [Fact]
    public void LimitVersionSetsTheVersionOnlyWhileTheSavingsAreWithinTheLimit()
    {
        var service = NewService();
        service.AddSavings(service.SavingLimit);
        // At exactly the limit, LimitVersion stores 8.0. Once the savings pass the limit, the call
        // with 9.0 must leave the stored 8.0 unchanged.
        service.LimitVersion(8.0);
        Assert.Equal(8.0, NewService().Restriction.RestrictedVersion);

        service.AddSavings(1);
        service.LimitVersion(9.0);

        var reloaded = NewService();
        Assert.Equal(8.0, reloaded.Restriction.RestrictedVersion);
        Assert.True(reloaded.IsLimitExceeded());
    }
}

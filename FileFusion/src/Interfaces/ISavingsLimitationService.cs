using System;
using System.Windows;

namespace FileFusion.Interfaces;

/// <summary>
/// Tracks a soft limitation of savings.
/// </summary>
public interface ISavingsLimitationService
{
    /// <summary>
    /// The amount of savings already made.
    /// </summary>
    long CumulatedSavings { get; }

    /// <summary>
    /// Offsets the savings to start at a higher amount.
    /// </summary>
    long OffsetSavings { get; }

    /// <summary>
    /// The amounts of savings allowed by this <see cref="ISavingsLimitationService"/> instance.
    /// </summary>
    long SavingLimit { get; }

    /// <summary>
    /// Fired whenever the limit is increased and <see cref="IsLimitExceeded"/> was <c>true</c> previousy.
    /// </summary>
    event Action<VersionComparisonResult, double> OnLimitReset;

    /// <summary>
    /// Adds the specified <paramref name="savings"/> to the overall cumulated amount of savings.
    /// </summary>
    void AddSavings(long savings);

    /// <summary>
    /// Accepts the new limit, and sets it as the required version if the cumulated savings
    /// are less than or equal to the limit.
    /// </summary>
    void LimitVersion(double limitedVersion);
}

namespace FileFusion.Interfaces;

public static class SavingsLimitationServiceExtensions
{
    /// <summary>
    /// A limit of zero or less means unlimited.
    /// </summary>
    public static bool IsLimited(this ISavingsLimitationService limitationService)
        => limitationService.SavingLimit > 0;

    /// <summary>
    /// Returns <c>true</c> if the cumulated savings exceed the limit.
    /// </summary>
    public static bool WouldExceedLimit(this ISavingsLimitationService limitationService, long potentialSavings)
        => IsLimited(limitationService)
        && limitationService.CumulatedSavings + potentialSavings > limitationService.SavingLimit;

    /// <summary>
    /// Returns <c>true</c> if the cumulated savings exceed the limit.
    /// </summary>
    public static bool IsLimitExceeded(this ISavingsLimitationService limitationService)
        => WouldExceedLimit(limitationService, 0);

    /// <summary>
    /// Returns a fraction rather than a percent: 500 of 1000 gives 0.5; it can exceed 1 once the
    /// limit is passed.
    /// </summary>
    public static double GetPercentReached(this ISavingsLimitationService limitationService)
    {
        if (!IsLimited(limitationService)) 
        { 
            return 0;
        }

        return (double)limitationService.CumulatedSavings / limitationService.SavingLimit;
    }
}

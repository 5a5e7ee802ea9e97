namespace FusionGlobal.Enums
{
    /// <summary>
    /// Numbered implicitly from 0, so Highest is the default value.
    /// </summary>
    public enum SavingPotential
    {
        Highest,

        Medium,

        Lowest
    }
}

namespace FusionGlobal.Enums
{
    /// <summary>
    /// Numbered implicitly from 0, so High is the default value.
    /// </summary>
    public enum SavingPotential
    {
        High,

        Medium,

        Low
    }
}

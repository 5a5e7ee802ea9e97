/*
 * Names the two reversion kinds, Fast and External.
 */
namespace FusionReversion.Models
{
    public enum ReversionType
    {
        Fast,
        External
    }
}

/*
 * Names the two kinds of reversion, fast and external.
 */
namespace FusionReversion.Models;

public enum ReversionType
{
    Fast,
    External
}

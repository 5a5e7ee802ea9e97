/*
 * Five named values with no explicit numbers, so they are 0 to 4 in declaration order.
 */
namespace FusionGlobal.Enums;

public enum AutoScanOption
{
    Fusion,
    Delete,
    Ask,
    Ignore,
    Quick
}

/*
 * Two reversion types, numbered implicitly from 0, so Fast is the default value.
 */
namespace FusionGlobal.Models
{
    public enum ReversionType
    {
        Fast,

        External
    }
}

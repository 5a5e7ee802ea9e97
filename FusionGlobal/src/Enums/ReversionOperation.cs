/*
 * Names three operations, numbered implicitly 0 to 2, with Add as default.
 */
namespace FusionGlobal.Enums
{
    public enum ReversionOperation
    {
        Add,
        Remove,
        Update
    }
}

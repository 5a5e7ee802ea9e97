/*
 * Three roles, numbered implicitly from 0, so CurrentUser is the default value.
 */
namespace FusionGlobal.Models
{
    public enum FileAccessRole
    {
        CurrentUser,

        User,

        Administrator
    }
}

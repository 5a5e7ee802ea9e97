/*
 * Sixteen priorities, numbered explicitly in three bands of five, CU from 15 to 11, then U, then
 * A.
 */
namespace FusionGlobal.Models
{
    public enum FileAccessPriority
    {
        CU_VeryHigh = 15,
        CU_High = 14,
        CU_Medium = 13,
        CU_Low = 12,
        CU_VeryLow = 11,

        U_VeryHigh = 10,
        U_High = 9,
        U_Medium = 8,
        U_Low = 7,
        U_VeryLow = 6,

        A_VeryHigh = 5,
        A_High = 4,
        A_Medium = 3,
        A_Low = 2,
        A_VeryLow = 1,

        /// <summary>
        /// NotSet is zero, so it is also the default value.
        /// </summary>
        NotSet = 0
    }
}

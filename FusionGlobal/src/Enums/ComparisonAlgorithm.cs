namespace FusionGlobal.Enums;

/// <summary>
/// How file contents are compared. The stored numeric value follows the declaration order: the
/// first four are the values of the old ExpertConfiguration.json, which its migration casts.
/// </summary>
public enum ComparisonAlgorithm
{
    Bitwise,
    ByThird,
    DateTime,
    ByFull,
    Mtx,
    Hash,
    Metadata,
    Bit,
    MD5,
    SHA1,
    SHA256,
    SHA512
}

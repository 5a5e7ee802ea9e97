/*
 * Turns a size into display text by dividing it by 1024 until it is below 1024 or already in the
 * largest unit, then pairing the scaled value with a translated unit label. GetStringForDataSize
 * formats what GetComponentsForDataSize returns, and that method calls the recursive Scale.
 */
using AbDefault;
using AbLanguage.Interface;
using FusionGlobal.Models;
using System.Globalization;

namespace FileFusion.Helpers;

public static class DataSizeStringHelper
{
    private const int _factor = 1024;

    /// <summary>
    /// Scale moves up a unit by adding one to the member's integer value, so these members must
    /// stay in ascending order with no gaps; their names also form the translation keys.
    /// </summary>
    public enum DataSizeUnit
    {
        Bytes,
        KiloByte,
        MegaByte,
        GigaByte,
        TeraByte,
        PetaByte,
        EtaByte,
        ZettaByte,
        YottaByte,
    }

    public static string GetStringForDataSize(double dataSize, DataSizeUnit unit = DataSizeUnit.Bytes, ILanguage language = null, CultureInfo culture = null)
    {
        var components = GetComponentsForDataSize(dataSize, unit, language);
        return string.Format(culture ?? CultureInfo.CurrentUICulture, "{0:0.##} {1}", components.Value, components.Unit);
    }

    public static (double Value, string Unit) GetComponentsForDataSize(double dataSize, DataSizeUnit unit = DataSizeUnit.Bytes, ILanguage language = null)
    {
        language ??= AbstractApplication.Language;

        var scaled = Scale(dataSize, unit);
        var unitTranslation = language.GetTranslation($"FileFusion.Units.{scaled.Unit}");
        return (scaled.Value, unitTranslation);
    }

    /// <summary>
    /// Iterates over the <see cref="DataSizeUnit"/> and scales the <paramref name="dataSize"/>
    /// Example: 104857600 => 100 MB
    /// </summary>
    private static (double Value, DataSizeUnit Unit) Scale(double dataSize, DataSizeUnit unit)
    {
        // Sizes below 1024, and negative sizes, come back unchanged. For example, 1536 Bytes
        // becomes 1.5 KiloByte, which "0.##" shows as "1.5".
        if (unit != DataSizeUnit.YottaByte && dataSize / _factor >= 1)
        {
            var newUnit = (DataSizeUnit)(((int)unit) + 1);
            return Scale(dataSize / _factor, newUnit);
        }

        return (dataSize, unit);
    }
}

using TalriTec.Common.Models;

namespace TalriTec.Services.Cm;

/// <summary>The twelve zodiac signs in their fixed 子丑寅... cycle order.</summary>
public static class CmZodiac
{
    /// <summary>The sign after <paramref name="previous"/> in the fixed 子丑寅... cycle.</summary>
    public static CmZodiacSign Next(CmZodiacSign previous)
        => (CmZodiacSign)((int)previous % 12 + 1);
}

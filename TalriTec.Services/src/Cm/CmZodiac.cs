using TalriTec.Common.Models;

namespace TalriTec.Services.Cm;

/// <summary>The twelve zodiac signs in their fixed cycle order, Capricorn to Sagittarius.</summary>
public static class CmZodiac
{
    /// <summary>The sign after <paramref name="previous"/> in the fixed cycle; Sagittarius wraps to Capricorn.</summary>
    public static CmZodiacSign Next(CmZodiacSign previous)
        => (CmZodiacSign)((int)previous % 12 + 1);
}

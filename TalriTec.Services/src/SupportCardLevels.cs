using System;

namespace TalriTec.Services;

/// <summary>Support-card level formulas shared by roster and card UI.</summary>
public static class SupportCardLevels
{
    /// <summary>Rarity base, +1 per limit break, capped at level 50.</summary>
    public static int MaxLevel(int rarity, int limitBreak)
        => Math.Min(rarity + 3 + Math.Clamp(limitBreak, 0, 4), 10) * 5;

    /// <summary>True when the card's max level reaches the unique effect's unlock level.</summary>
    public static bool UniqueUnlocked(int rarity, int limitBreak, int unlockLevel)
        => MaxLevel(rarity, limitBreak) >= unlockLevel;
}

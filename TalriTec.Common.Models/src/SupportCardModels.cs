/*
 * Models a support card: its identity, rarity, type and release data, the skill ids it can give by
 * event or hint, and two kinds of effects. Plain effects keep one value per limit-break step and
 * read them by clamped index. Unique effects unlock at a level.
 */
namespace TalriTec.Common.Models;

public enum SupportCardType
{
    Speed = 0,
    Stamina = 1,
    Power = 2,
    Guts = 3,
    Wit = 4,
    Friend = 5,
    Group = 6,
}

public class UmaSupportCard
{
    public int SupportId { get; set; }
    public int CharId { get; set; }
    public string CharName { get; set; } = "";
    public string Title { get; set; } = "";
    public int Rarity { get; set; } // 1=R 2=SR 3=SSR
    public SupportCardType Type { get; set; }

    public bool IsGlobal { get; set; }
    public DateOnly? ReleasedAt { get; set; }

    // Skill ids.
    public List<int> EventSkills { get; set; } = new();
    public List<int> HintSkills { get; set; } = new();
    public List<UmaSupportEffect> Effects { get; set; } = new();
    public List<UmaUniqueSupportEffect> UniqueEffects { get; set; } = new();
}

/// <summary>
/// Unique support bonus effect, unlocked at a given level.
/// </summary>
public class UmaUniqueSupportEffect
{
    public int TypeId { get; set; }
    public string Name { get; set; } = "";
    public int UnlockLevel { get; set; }
    public int Value { get; set; }
    public List<int> Params { get; set; } = new();

    /// <summary>
    /// Type ids of 100 and up count as conditional, so 100 gives true and 99 gives false.
    /// </summary>
    public bool IsConditional => TypeId >= 100;
}

public class UmaSupportEffect
{
    public int TypeId { get; set; }
    public string Name { get; set; } = "";
    // One value per limit-break step.
    public List<int> Values { get; set; } = new();

    // Value at the last step.
    public int MaxValue => Values.Count > 0 ? Values[^1] : 0;

    /// <summary>
    /// Clamps the step into range: with five values, ValueAt(7) reads index 4 and ValueAt(-1) reads
    /// index 0. An empty list gives 0.
    /// </summary>
    public int ValueAt(int limitBreak) =>
        Values.Count == 0 ? 0 : Values[Math.Clamp(limitBreak, 0, Values.Count - 1)];
}

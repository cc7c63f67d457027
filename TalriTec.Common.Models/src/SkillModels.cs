namespace TalriTec.Common.Models;

public enum SkillCharSourceType
{
    /// <summary>
    /// Explicit numbers keep stored values stable if members are reordered.
    /// </summary>
    Innate = 0,
    Event = 1,
    Awakening = 2,
    Unique = 3,
}

public enum SkillDiffStatus
{
    None = 0,
    Modified = 1,
    New = 2,
}

public enum SkillKind
{
    Other = 0,
    Speed = 1,
    Acceleration = 2,
    Recovery = 3,
    Debuff = 4,
    Multiplier = 5,
    Stats = 6,
}

public enum SkillSupportSourceType
{
    Hint = 0,
    Event = 1,
}

public class UmaSkill
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string Description { get; set; } = "";
    public int IconId { get; set; }
    public string IconColor { get; set; } = "";
    public int Rarity { get; set; }
    public int Cost { get; set; }
    public int Category { get; set; }
    public bool IsGuaranteed { get; set; }
    public List<UmaSkillTrigger> Triggers { get; set; } = new();
    /// <summary>
    /// The inherited (white spark) version of a unique skill, when it has one.
    /// </summary>
    public UmaSkillVariant? Inherited { get; set; }
    public List<UmaSkillCharSource> CharacterCardSources { get; set; } = new();
    public List<UmaSkillSupportSource> SupportCardSources { get; set; } = new();
    public List<UmaSkillVariant> Variants { get; set; } = new();
}

public class UmaSkillTrigger
{
    public string? Precondition { get; set; }
    /// <summary>
    /// Condition terms joined with <c>&amp;</c> (and) and <c>@</c> (or).
    /// </summary>
    public string Condition { get; set; } = "";
    public double DurationSeconds { get; set; }
    public double CooldownSeconds { get; set; }
    public List<UmaSkillEffect> Effects { get; set; } = new();
}

public class UmaSkillEffect
{
    public int Type { get; set; }
    public double Value { get; set; }
    public string Name { get; set; } = "";
}

public class UmaSkillCharSource
{
    public int CardId { get; set; }
    public string CharacterName { get; set; } = "";
    public SkillCharSourceType SourceType { get; set; }
}

public class UmaSkillSupportSource
{
    public int SupportId { get; set; }
    public string CharacterName { get; set; } = "";
    public string CardTitle { get; set; } = "";
    public SkillSupportSourceType SourceType { get; set; }
}

/// <summary>
/// Another skill related to this one, by id.
/// </summary>
public class UmaSkillVariant
{
    public int Id { get; set; }
}

public record SkillDiff(SkillDiffStatus Status, UmaSkill? Before);

/// <summary>Skill category numbers that the code tells apart.</summary>
public static class SkillCategory
{
    /// <summary>The category of a character's own (unique) skill set.</summary>
    public const int Set = 5;
}

/*
 * Plain data shapes for characters and their cards, with no behaviour of their own.
 * UmaCharacterCard is the full card, and UmaCharacterCardSummary is a lighter record that carries
 * one flat SkillIds list in place of the four skill lists. UmaCharacterCardDetail bundles a card
 * with its character, the character's other cards, supports and skills. Career goals nest two
 * levels: each goal is a list of alternative options, and each option's Kind decides which of its
 * nullable fields carry meaning.
 */
namespace TalriTec.Common.Models;

/// <summary>
/// A character. Only <see cref="CharId"/> and <see cref="Name"/> are read; the nested values
/// are kept as they come and stored as jsonb.
/// </summary>
public class UmaCharacter
{
    public int CharId { get; set; }
    public string Name { get; set; } = "";
    public Dictionary<string, int>? ThreeSizes { get; set; }
    public Dictionary<string, string>? RealLife { get; set; }
    /// <summary>
    /// Defaults to an empty list rather than null, so callers can iterate it without a null check.
    /// </summary>
    public List<UmaCareerGoal> CareerGoals { get; set; } = new();
}

public class UmaCharacterCard
{
    public int CardId { get; set; }
    public int CharId { get; set; }
    public string Name { get; set; } = "";
    public string Title { get; set; } = "";
    /// <summary>
    /// Star rarity of the card, 1 to 3.
    /// </summary>
    public int Rarity { get; set; }
    /// <summary>
    /// Aptitudes and StatBonuses stay null when a card has none recorded; the four skill lists
    /// below default to empty instead.
    /// </summary>
    public UmaAptitudes? Aptitudes { get; set; }
    public UmaStatBonuses? StatBonuses { get; set; }
    public List<int> InnateSkills { get; set; } = new();
    public List<int> AwakeningSkills { get; set; } = new();
    public List<int> EventSkills { get; set; } = new();
    public List<int> UniqueSkills { get; set; } = new();
    public bool IsGlobal { get; set; }
    public DateOnly? ReleasedAt { get; set; }
}

/// <summary>
/// Record equality compares SkillIds by reference, so two summaries whose lists hold the same ids
/// but are separate instances are not equal.
/// </summary>
public record UmaCharacterCardSummary(int CardId, int CharId, string Name, string Title, int Rarity)
{
    public UmaAptitudes? Aptitudes { get; init; }
    public UmaStatBonuses? StatBonuses { get; init; }
    public IReadOnlyList<int> SkillIds { get; init; } = [];
    public bool IsGlobal { get; init; }
    public DateOnly? ReleasedAt { get; init; }
}

/// <summary>
/// Character is nullable, so a detail can be built for a card whose character is not found.
/// </summary>
public record UmaCharacterCardDetail(
    UmaCharacterCard Card,
    UmaCharacter? Character,
    IReadOnlyList<UmaCharacterCardSummary> OtherCards,
    IReadOnlyList<UmaSupportCardSummary> Supports,
    IReadOnlyList<UmaSkillSummary> Skills);

/// <summary>
/// Letter grades S to G for the ten aptitudes.
/// </summary>
public class UmaAptitudes
{
    public string Turf { get; set; } = "";
    public string Dirt { get; set; } = "";
    public string Sprint { get; set; } = "";
    public string Mile { get; set; } = "";
    public string Medium { get; set; } = "";
    public string Long { get; set; } = "";
    public string Front { get; set; } = "";
    public string Pace { get; set; } = "";
    public string Late { get; set; } = "";
    public string End { get; set; } = "";
}

/// <summary>
/// Growth bonuses in percent.
/// </summary>
public class UmaStatBonuses
{
    public int Speed { get; set; }
    public int Stamina { get; set; }
    public int Power { get; set; }
    public int Guts { get; set; }
    public int Wisdom { get; set; }
}

public class UmaCareerGoal
{
    /// <summary>
    /// The options are alternatives, and CareerGoalText.SlotText shows them joined with "or".
    /// </summary>
    public IReadOnlyList<UmaCareerGoalOption> Options { get; set; } = [];
}

public class UmaCareerGoalOption
{
    /// <summary>
    /// Kind picks which fields below count: Race uses RaceId, GradePlacement uses Count and
    /// GradeLabel, and FanCount uses FanCount. For example, GradePlacement with RequiredPlacement
    /// 3, Count null and GradeLabel "G1" reads "Place 3rd or better in 1 G1 race".
    /// </summary>
    public CareerGoalKind Kind { get; set; }
    public int RequiredPlacement { get; set; }
    public int? Count { get; set; }
    public string? GradeLabel { get; set; }
    public long? FanCount { get; set; }
    public long? RaceId { get; set; }
}

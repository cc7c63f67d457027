/*
 * Holds the criteria chosen to narrow a list of character cards, and the static predicates that
 * test one card against them. CharacterFilterState keeps the search text, a rarity set, lists of
 * aptitude, stat-bonus and skill criteria, and the skill match mode. CharacterFilter supplies the
 * grade order and the dimension tables that map a criterion key to a value read from the card. It
 * has one Matches method per criterion kind; the rarity, aptitude, stat-bonus and skill checks
 * return true when their criteria are empty.
 */
using TalriTec.Common.Models;
using TalriTec.Data.Search;
using TalriTec.Services.Shared;

namespace TalriTec.Services.Characters;

public sealed class AptitudeCriterion
{
    public string Key { get; set; } = "";

    public string Label { get; set; } = "";

    /// <summary>
    /// Compared through GradeRank, so a grade it does not recognise ranks 0, and every card passes
    /// that criterion.
    /// </summary>
    public string MinGrade { get; set; } = "A";
}

public sealed class StatBonusCriterion
{
    public string Key { get; set; } = "";

    public string Label { get; set; } = "";

    /// <summary>
    /// A card passes when its bonus for this key is at least this value.
    /// </summary>
    public int MinValue { get; set; } = 10;
}

public sealed class CharacterFilterState
{
    public string Search { get; set; } = "";

    public HashSet<int> Rarities { get; } = new();

    public List<AptitudeCriterion> Aptitudes { get; } = new();

    public List<StatBonusCriterion> StatBonuses { get; } = new();

    public List<SkillCriterion> Skills { get; } = new();

    public SkillMatchMode SkillMatch { get; set; }

    /// <summary>
    /// Counts each selected rarity separately and ignores the search text and SkillMatch.
    /// </summary>
    public int ActiveCount => Rarities.Count + Aptitudes.Count + StatBonuses.Count + Skills.Count;

    public bool HasMatchReasons => Aptitudes.Count > 0 || StatBonuses.Count > 0 || Skills.Count > 0;

    public void Clear() {
        Rarities.Clear();
        Aptitudes.Clear();
        StatBonuses.Clear();
        Skills.Clear();
        // Search is left unchanged. Skill matching goes back to requiring every skill.
        SkillMatch = SkillMatchMode.All;
    }

    public CharacterFilterState Clone() {
        var clone = new CharacterFilterState { SkillMatch = SkillMatch };
        clone.CopyFrom(this);
        return clone;
    }

    /// <summary>
    /// Builds new criterion objects, so later edits to either state do not affect the other. Search
    /// is not copied, so a clone starts with an empty search.
    /// </summary>
    public void CopyFrom(CharacterFilterState other) {
        Rarities.Clear();
        foreach (var n in other.Rarities) Rarities.Add(n);

        Aptitudes.Clear();
        foreach (var c in other.Aptitudes) Aptitudes.Add(new AptitudeCriterion { Key = c.Key, Label = c.Label, MinGrade = c.MinGrade });

        StatBonuses.Clear();
        foreach (var c in other.StatBonuses) StatBonuses.Add(new StatBonusCriterion { Key = c.Key, Label = c.Label, MinValue = c.MinValue });

        Skills.Clear();
        foreach (var c in other.Skills) Skills.Add(new SkillCriterion { SkillId = c.SkillId, SkillName = c.SkillName, Source = c.Source });

        SkillMatch = other.SkillMatch;
    }
}

public static class CharacterFilter
{
    /// <summary>
    /// Ordered from best to worst, matching the ranks GradeRank assigns.
    /// </summary>
    public static readonly IReadOnlyList<string> Grades = new[] { "S", "A", "B", "C", "D", "E", "F", "G" };

    public static readonly IReadOnlyList<StatBonusDimension> StatDimensions = new StatBonusDimension[]
    {
        new("Speed", "Speed", b => b.Speed, UmaIcons.SupportType(SupportCardType.Speed)),
        new("Stamina", "Stamina", b => b.Stamina, UmaIcons.SupportType(SupportCardType.Stamina)),
        new("Power", "Power", b => b.Power, UmaIcons.SupportType(SupportCardType.Power)),
        new("Guts", "Guts", b => b.Guts, UmaIcons.SupportType(SupportCardType.Guts)),
        new("Wit", "Wit", b => b.Wisdom, UmaIcons.SupportType(SupportCardType.Wit))
    };

    /// <summary>
    /// A threshold of 1 accepts any positive bonus, which is why StatBonusLabel shows it as "Any".
    /// For example, 15 is shown as "15%".
    /// </summary>
    public static readonly IReadOnlyList<int> StatBonusThresholds = new[] { 1, 10, 15, 20, 30 };

    public static string StatBonusLabel(int threshold) => threshold > 1 ? $"{threshold}%" : "Any";

    public static readonly IReadOnlyList<AptitudeDimension> Dimensions = new AptitudeDimension[]
    {
        new("Turf", "Turf", a => a.Turf),
        new("Dirt", "Dirt", a => a.Dirt),
        new("Sprint", "Sprint", a => a.Sprint),
        new("Mile", "Mile", a => a.Mile),
        new("Medium", "Medium", a => a.Medium),
        new("Long", "Long", a => a.Long),
        new("Front", "Front", a => a.Front),
        new("Pace", "Pace", a => a.Pace),
        new("Late", "Late", a => a.Late),
        new("End", "End", a => a.End)
    };

    /// <summary>
    /// Trims and uppercases the grade first, so " a " ranks 7. Any other text ranks 0, below G.
    /// </summary>
    public static int GradeRank(string grade) => grade.Trim().ToUpperInvariant() switch
    {
        "S" => 8,
        "A" => 7,
        "B" => 6,
        "C" => 5,
        "D" => 4,
        "E" => 3,
        "F" => 2,
        "G" => 1,
        _ => 0
    };

    public static bool MatchesSearch(UmaCharacterCardSummary card, CharacterFilterState filter)
        => CharacterSearchEngine.Matches(card, filter.Search);

    public static bool MatchesRarity(UmaCharacterCardSummary card, CharacterFilterState filter)
        => filter.Rarities.Count == 0 || filter.Rarities.Contains(card.Rarity);

    public static bool MatchesAptitudes(UmaCharacterCardSummary card, CharacterFilterState filter) {
        if (filter.Aptitudes.Count == 0) return true;
        var aptitudes = card.Aptitudes;
        // A card without aptitude data fails whenever at least one aptitude criterion is set.
        if (aptitudes == null) return false;
        return filter.Aptitudes.All(criterion => {
            var dimension = Dimensions.FirstOrDefault(d => d.Key == criterion.Key);
            // A criterion whose key matches no dimension is ignored. Otherwise, with MinGrade "B"
            // (rank 6), a card graded "A" (7) passes and one graded "C" (5) fails.
            if (dimension == null) return true;
            return GradeRank(dimension.Get(aptitudes)) >= GradeRank(criterion.MinGrade);
        });
    }

    public static bool MatchesStatBonuses(UmaCharacterCardSummary card, CharacterFilterState filter) {
        if (filter.StatBonuses.Count == 0) return true;
        var bonuses = card.StatBonuses;
        if (bonuses == null) return false;
        return filter.StatBonuses.All(criterion => {
            var dimension = StatDimensions.FirstOrDefault(d => d.Key == criterion.Key);
            // An unknown key is ignored here too. With MinValue 10, a bonus of 15 passes and a
            // bonus of 5 fails.
            if (dimension == null) return true;
            return dimension.Get(bonuses) >= criterion.MinValue;
        });
    }

    public static bool MatchesSkills(UmaCharacterCardSummary card, CharacterFilterState filter) {
        if (filter.Skills.Count == 0) return true;
        // Every mode other than All passes a card holding at least one selected skill. All needs
        // every selected skill.
        if (filter.SkillMatch != SkillMatchMode.All) {
            return filter.Skills.Any(criterion => card.SkillIds.Contains(criterion.SkillId));
        }

        return filter.Skills.All(criterion => card.SkillIds.Contains(criterion.SkillId));
    }
}

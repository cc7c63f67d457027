/*
 * Static helpers that turn planner data into display text and styling: goal badges, turn labels,
 * grade ordering and colors, distance categories and skill-point estimates. Many members delegate
 * to CareerGoalText or CareerTurns and return whatever those produce.
 */
using TalriTec.Common.Models;

namespace TalriTec.Services.Planner;

public static class PlannerFormatters
{
    public static string PlacementText(int requiredPlacement) => CareerGoalText.Placement(requiredPlacement);

    public static string GoalOptionText(UmaCareerGoalOption option) => CareerGoalText.OptionText(option);

    public static string GoalText(UmaCareerGoal goal) => CareerGoalText.SlotText(goal);

    public static string Ordinal(int value) => CareerGoalText.Ordinal(value);

    // Short badge text for a goal's first option, e.g. "≥ 600,000 Fans", or "".
    public static string GoalPillText(UmaCareerGoal goal)
    {
        if (goal.Options.Count == 0)
        {
            return "";
        }

        var option = goal.Options[0];
        // A GradePlacement option with no Count reads as 1, and with no GradeLabel as "race". A
        // null FanCount shows as 0. N0 adds group separators from the current culture, so 600000
        // gives "≥ 600,000 Fans" under an English culture.
        return option.Kind switch
        {
            CareerGoalKind.Race => PlacementText(option.RequiredPlacement),
            CareerGoalKind.GradePlacement => $"Place {Ordinal(option.RequiredPlacement)} in {option.Count ?? 1} {option.GradeLabel ?? "race"}",
            CareerGoalKind.FanCount => $"≥ {option.FanCount.GetValueOrDefault():N0} Fans",
            _ => ""
        };
    }

    /// <summary>
    /// True only when there is exactly one option, and it is a Race option with a non-null RaceId.
    /// </summary>
    public static bool IsFixedRace(UmaCareerGoal goal) => goal.Options is [{ Kind: CareerGoalKind.Race, RaceId: not null }];

    public static readonly string[] CalendarMonths = CareerTurns.CalendarMonths;

    public static readonly int[] CalToAprOffset = CareerTurns.CalToAprOffset;

    public static readonly string[] YearLabels = CareerTurns.YearLabels;

    public static int GetTurn(int yearIndex, int calMonthIndex, int half) => CareerTurns.Turn(yearIndex, calMonthIndex, half);

    public static string TurnLabel(int turn) => CareerTurns.Label(turn);

    /// <summary>
    /// Lower values sort first. Null, "Maiden" and any other unlisted label all share rank 6, after
    /// Pre-Open.
    /// </summary>
    public static int GradeOrder(string? label) => label switch
    {
        "G1" => 1,
        "G2" => 2,
        "G3" => 3,
        "Open" => 4,
        "Pre-Open" => 5,
        _ => 6
    };

    // Lowercase, hyphen-free key for the per-line pip color classes.
    public static string GradeCssKey(string gradeLabel) => gradeLabel.Replace("-", "").ToLowerInvariant();

    // Inline `style` value for a grade badge.
    public static string GradeBadgeStyle(string gradeLabel) => gradeLabel switch
    {
        "G1" => "background:#1565C0;",
        "G2" => "background:#AD1457;",
        "G3" => "background:#2E7D32;",
        "Open" => "background:#E65100;",
        "Pre-Open" => "background:#827717;",
        "Maiden" => "background:#546E7A;",
        _ => "background:#757575;"
    };

    /// <summary>
    /// Each upper bound is inclusive: 1400 is Short, 1401 is Mile, 2400 is Medium and 2401 is Long.
    /// </summary>
    public static string DistanceCategory(long distance)
    {
        if (distance <= 1400)
        {
            return "Short";
        }

        if (distance <= 1800)
        {
            return "Mile";
        }

        if (distance <= 2400)
        {
            return "Medium";
        }

        return "Long";
    }

    // Linear in the uncapped race bonus (race + shoe).
    public static int SkillPointGain(string gradeLabel, int raceBonusPercent)
    {
        var (min, max) = gradeLabel switch
        {
            "G1" => (35, 67),
            "G2" or "G3" => (25, 52),
            _ => (20, 45)
        };

        // The slope spreads each grade's range over 50 percent. For G1 it is (67-35)/50 = 0.64, so
        // 10% gives 35 + 6.4 = 41.4, which rounds to 41. Bonuses above 50% go past max.
        var perPercent = (max - min) / 50.0;

        return (int)Math.Round(min + (perPercent * raceBonusPercent), MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Silver adds 20, Gold adds 35, and any other value adds 0.
    /// </summary>
    public static int CleatHammerBonus(CleatHammer cleatHammer) => cleatHammer switch
    {
        CleatHammer.Silver => 20,
        CleatHammer.Gold => 35,
        _ => 0
    };

    public static int RaceBonusTotal(int raceBonusPercent, CleatHammer cleatHammer) =>
        raceBonusPercent + CleatHammerBonus(cleatHammer);

    /// <summary>
    /// A null list or an id with no match both fall back to "race".
    /// </summary>
    public static string RaceName(IReadOnlyList<UmaRace>? races, long raceId) =>
        races?.FirstOrDefault(race => race.Id == raceId)?.Name ?? "race";
}

using TalriTec.Common.Models;

namespace TalriTec.Services.Planner;

/// <summary>English text for career goals.</summary>
public static class CareerGoalText
{
    /// <summary>1 gives "Win"; any other placement n gives "Top n".</summary>
    public static string Placement(int requiredPlacement) => requiredPlacement <= 1 ? "Win" : $"Top {requiredPlacement}";

    /// <summary>1st, 2nd, 3rd, 4th … 11th, 12th, 13th, 21st.</summary>
    public static string Ordinal(int value) => value + (value % 100 is 11 or 12 or 13 ? "th" : (value % 10) switch
    {
        1 => "st",
        2 => "nd",
        3 => "rd",
        _ => "th",
    });

    public static string OptionText(UmaCareerGoalOption option) => option.Kind switch
    {
        CareerGoalKind.Race => option.RaceId is { } raceId ? $"{Placement(option.RequiredPlacement)} race #{raceId}" : Placement(option.RequiredPlacement),
        CareerGoalKind.GradePlacement =>
            $"Place {Ordinal(option.RequiredPlacement)} or better in {option.Count ?? 1} {option.GradeLabel ?? "race"} race{(option.Count > 1 ? "s" : "")}",
        CareerGoalKind.FanCount => $"Gather {option.FanCount.GetValueOrDefault():N0} fans",
        _ => "",
    };

    /// <summary>A goal's options joined with "or".</summary>
    public static string SlotText(UmaCareerGoal goal) => string.Join(" or ", goal.Options.Select(OptionText));
}

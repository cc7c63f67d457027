using TalriTec.Common.Models;

namespace TalriTec.Services;

/// <summary>Shared race grade bucketing/color rules used by every surface so the site reads consistently.</summary>
public static class RaceGrades
{
    public const string G1 = "G1";
    public const string G2 = "G2";
    public const string G3 = "G3";
    public const string Other = "Other";

    public static readonly string[] Buckets = [G1, G2, G3, Other];

    public static string Bucket(long grade) => grade switch
    {
        100L => G1,
        200L => G2,
        300L => G3,
        _ => Other,
    };

    /// <summary>Muted theme colors so the chips stay readable in both light and dark. Uses MudBlazor's
    /// runtime palette properties (<c>mud-palette-*</c>).</summary>
    public static string Color(string bucket) => bucket switch
    {
        G1 => "var(--mud-palette-error)",
        G2 => "var(--mud-palette-info)",
        G3 => "var(--mud-palette-success)",
        _ => "#9E9E9E",
    };

    /// <summary>Races matching any of the selected buckets (empty set = all), in grade order. Shared by every
    /// surface that lists a character's races so they never drift apart.</summary>
    public static IEnumerable<UmaRace> Matching(IReadOnlyList<UmaRace>? races, IReadOnlySet<string> buckets) =>
        races is null
            ? []
            : races.Where(race => buckets.Count == 0 || buckets.Contains(Bucket(race.Grade))).OrderBy(race => race.Grade);
}

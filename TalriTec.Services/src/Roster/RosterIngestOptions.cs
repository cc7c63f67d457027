/*
 * Fixed options for logging limit break during roster ingest. Position 0 is Skip with no level,
 * position 1 is MLB at level 4, and 0–3 LB follow.
 */
namespace TalriTec.Services.Roster;

public static class RosterIngestOptions
{
    public static readonly IReadOnlyList<RosterIngestOption> All =
    [
        new(0, "Skip"),
        new(1, "MLB", 4),
        new(2, "0 LB", 0),
        new(3, "1 LB", 1),
        new(4, "2 LB", 2),
        new(5, "3 LB", 3)
    ];

    /// <summary>
    /// A level with no matching option maps to 0, which is Skip. For example, 4 maps to position 1.
    /// </summary>
    public static int IndexForLimitBreak(int? limitBreak) => limitBreak switch
    {
        null => 0,
        _ => All.ToList().FindIndex(option => option.Level == limitBreak.Value) is var index && index >= 0 ? index : 0
    };

    public static int? LimitBreakForIndex(int index) => All[Math.Clamp(index, 0, All.Count - 1)].Level;

    /// <summary>
    /// Only levels outside 0–4 miss, and their text is clamped: 7 gives "4 LB".
    /// </summary>
    public static string LabelForLimitBreak(int limitBreak) =>
        All.FirstOrDefault(option => option.Level == limitBreak)?.Label ?? $"{Math.Clamp(limitBreak, 0, 4)} LB";
}

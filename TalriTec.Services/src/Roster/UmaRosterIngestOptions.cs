/*
 * Options for logging star counts during roster ingest: Skip at position 0, then 1★–5★ at
 * positions equal to their star count.
 */
namespace TalriTec.Services.Roster;

public static class UmaRosterIngestOptions
{
    public static readonly IReadOnlyList<RosterIngestOption> All =
    [
        new(0, "Skip"),
        new(1, "1★", 1),
        new(2, "2★", 2),
        new(3, "3★", 3),
        new(4, "4★", 4),
        new(5, "5★", 5)
    ];

    /// <summary>
    /// This relies on position equaling stars. Values are clamped, so 7 gives 5 and a negative
    /// value gives 0, which is Skip.
    /// </summary>
    public static int IndexForStars(int? stars) => stars is null ? 0 : Math.Clamp(stars.Value, 0, All.Count - 1);

    public static int? StarsForIndex(int index) => All[Math.Clamp(index, 0, All.Count - 1)].Level;

    /// <summary>
    /// Stars outside 1–5 get a clamped label, so 0 gives "1★".
    /// </summary>
    public static string LabelForStars(int stars) => All.FirstOrDefault(option => option.Level == stars)?.Label ?? $"{Math.Clamp(stars, 1, 5)}★";
}

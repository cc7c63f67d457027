/*
 * Turns a schedule into its named stops in display order, three of them computed by
 * CmScheduleTemplate, with minor stops flagged.
 */
using TalriTec.Common.Models;

namespace TalriTec.Services.Cm;

/// <summary>
/// The ordered moments of a meet, one per distinct date.
/// </summary>
public static class CmScheduleStops
{
    /// <summary>
    /// DistinctBy keeps the first stop for each At value, so if Registration falls at the same
    /// moment as Round 2, only Round 2 remains.
    /// </summary>
    public static IReadOnlyList<CmStop> Of(CmSchedule schedule) =>
        new[]
        {
            new CmStop("League Selection", schedule.Signup, IsMinor: false),
            new CmStop("Round 1", schedule.Round1, IsMinor: false),
            new CmStop("Round 2", schedule.Round2, IsMinor: false),
            new CmStop("Registration", CmScheduleTemplate.EntryCloseOf(schedule), IsMinor: true),
            new CmStop("Matching", CmScheduleTemplate.MatchingOpenOf(schedule), IsMinor: true),
            new CmStop("Finals", schedule.Finals, IsMinor: false),
            new CmStop("End", CmScheduleTemplate.EndOf(schedule), IsMinor: true),
        }
        .DistinctBy(stop => stop.At)
        .ToList();
}

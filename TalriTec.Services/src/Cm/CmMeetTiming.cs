using TalriTec.Common.Models;

namespace TalriTec.Services.Cm;

/// <summary>
/// Where a meet sits in its own clock, so a previous edition does not read as current.
/// </summary>
public static class CmMeetTiming
{
    /// <summary>The meet a page opens on: a running one, else the next to open, else the last to finish, else the newest.</summary>
    public static CmMeet? Current(IReadOnlyList<CmMeet> meets, DateTimeOffset now) =>
        With(meets, now, CmMeetStatus.Live).FirstOrDefault()
        ?? With(meets, now, CmMeetStatus.Upcoming).OrderBy(meet => meet.Schedule.Signup).FirstOrDefault()
        ?? With(meets, now, CmMeetStatus.Finished).OrderByDescending(meet => meet.Schedule.Finals).FirstOrDefault()
        ?? meets.OrderByDescending(meet => meet.Id).FirstOrDefault();

    /// <summary>
    /// A meet counts as live from signup up to, but not including, its derived end; a meet with no
    /// schedule is undated and is never picked by status.
    /// </summary>
    public static CmMeetStatus StatusOf(CmSchedule? schedule, DateTimeOffset now) =>
        schedule is null ? CmMeetStatus.Undated
        : now < schedule.Signup ? CmMeetStatus.Upcoming
        : now < CmScheduleTemplate.EndOf(schedule) ? CmMeetStatus.Live
        : CmMeetStatus.Finished;

    /// <summary>
    /// Keeps the input order, so among several live meets the first listed wins.
    /// </summary>
    private static IEnumerable<CmMeet> With(IReadOnlyList<CmMeet> meets, DateTimeOffset now, CmMeetStatus status) =>
        meets.Where(meet => StatusOf(meet.Schedule, now) == status);
}

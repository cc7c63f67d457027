using TalriTec.Common.Models;

namespace TalriTec.Services.Cm;

/// <summary>
/// Where a checkpoint sits along its CM's span, as the anchored timelines draw it.
/// </summary>
public static class CmTimelinePlacement
{
    /// <summary>
    /// How far along a schedule's span an instant sits, as a percentage clamped into
    /// <c>[0, 100]</c>, so the marker stays on the track. A degenerate span (end not
    /// after signup) places everything at 0.
    /// </summary>
    public static double Percent(CmSchedule schedule, DateTimeOffset instant)
    {
        DateTimeOffset start = schedule.Signup;
        // With the default template the span is 9 days, from signup to one day past finals. Round
        // 1 then sits at 3/9, about 33.3%, and finals at 8/9, about 88.9%.
        TimeSpan span = CmScheduleTemplate.EndOf(schedule) - start;
        // Dividing by a zero or negative span would give infinity or NaN, or flip the direction,
        // so such spans short-circuit to 0.
        return span <= TimeSpan.Zero
            ? 0
            : Math.Clamp((instant - start) / span, 0, 1) * 100;
    }
}

using TalriTec.Common.Models;

namespace TalriTec.Services.Cm;

/// <summary>
/// Every signup day gets the same default shape of checkpoints, measured forward
/// from that day. Round 1 and round 2 sit a fixed 2 days apart; finals open three
/// days after round 2.
/// </summary>
public static class CmScheduleTemplate
{
    /// <summary>
    /// Hour every checkpoint lands on, in UTC.
    /// </summary>
    public static readonly TimeSpan PhaseHour = TimeSpan.FromHours(22);

    /// <summary>Round 1 runs this many days after the signup day.</summary>
    private const int Round1DaysAfterSignup = 3;

    /// <summary>Round 2 runs this many days after the signup day.</summary>
    private const int Round2DaysAfterSignup = 5;

    /// <summary>Finals run this many days after the signup day.</summary>
    private const int FinalsDaysAfterSignup = 8;

    /// <summary>
    /// How long finals race. A CM's span runs this past finals, so the Finals bar
    /// has a real span to draw.
    /// </summary>
    private static readonly TimeSpan FinalsRacePeriod = TimeSpan.FromDays(1);

    /// <summary>
    /// How long before finals the finals registration closes.
    /// </summary>
    private static readonly TimeSpan FinalRoundLeadIn = TimeSpan.FromDays(1);

    /// <summary>
    /// How long before finals the finals matching opens.
    /// </summary>
    private static readonly TimeSpan FinalRoundMatching = TimeSpan.FromHours(12);

    /// <summary>
    /// The instant a schedule's finals finish racing — where its span ends.
    /// </summary>
    public static DateTimeOffset EndOf(CmSchedule schedule)
        => schedule.Finals + FinalsRacePeriod;

    /// <summary>
    /// When a schedule's finals registration closes, one day before finals.
    /// </summary>
    public static DateTimeOffset EntryCloseOf(CmSchedule schedule)
        => schedule.Finals - FinalRoundLeadIn;

    /// <summary>
    /// When a schedule's finals matching opens, half a day before finals.
    /// </summary>
    public static DateTimeOffset MatchingOpenOf(CmSchedule schedule)
        => schedule.Finals - FinalRoundMatching;

    /// <summary>
    /// The default checkpoints for a signup day, each at <see cref="PhaseHour"/> UTC.
    /// </summary>
    public static CmSchedule For(DateTime signupDay)
    {
        // Only the calendar date of the input is kept, so any time of day or Kind on signupDay is
        // dropped and every checkpoint lands at 22:00 with a zero offset. A signup day of the 1st
        // gives round 1 on the 4th, round 2 on the 6th and finals on the 9th, all at 22:00 UTC.
        var signup = new DateTimeOffset(signupDay.Date + PhaseHour, TimeSpan.Zero);
        return new CmSchedule(
            signup,
            signup + TimeSpan.FromDays(Round1DaysAfterSignup),
            signup + TimeSpan.FromDays(Round2DaysAfterSignup),
            signup + TimeSpan.FromDays(FinalsDaysAfterSignup));
    }

    /// <summary>Fills a draft schedule with the template's defaults for the signup day.</summary>
    public static void ApplyTo(CmScheduleDraft draft, DateTime signupDay)
    {
        // The four checkpoints are copied from one template, so they always share the same signup
        // date and hour.
        CmSchedule template = For(signupDay);
        draft.Signup = template.Signup;
        draft.Round1 = template.Round1;
        draft.Round2 = template.Round2;
        draft.Finals = template.Finals;
    }

    /// <summary>Whether a draft schedule still matches the template's defaults for its signup day.</summary>
    public static bool IsStandard(CmScheduleDraft draft)
    {
        // The template is rebuilt from the draft's own signup in UTC. A draft whose signup is not
        // at 22:00 UTC already fails on the first comparison, since the template snaps it to that
        // hour.
        CmSchedule template = For(draft.Signup.UtcDateTime);
        // DateTimeOffset equality compares instants, so a checkpoint stored with a different
        // offset still counts as standard when it names the same moment.
        return draft.Signup == template.Signup
            && draft.Round1 == template.Round1
            && draft.Round2 == template.Round2
            && draft.Finals == template.Finals;
    }
}

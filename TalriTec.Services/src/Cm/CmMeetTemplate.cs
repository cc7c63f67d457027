/*
 * Builds a new meet draft: schedule dates laid out by CmScheduleTemplate from today's UTC date,
 * the zodiac advanced from the previous meet's by CmZodiac.Next, label and title built from the id
 * and zodiac, and conditions set to each option list's first entry.
 */
using TalriTec.Common.Models;

namespace TalriTec.Services.Cm;

/// <summary>
/// The fields a new meet starts from, with its schedule laid out from today's date and the zodiac
/// following the previous meet's.
/// </summary>
public static class CmMeetTemplate
{
    /// <summary>
    /// Tier order within each style follows this list, S first.
    /// </summary>
    private static readonly IReadOnlyList<string> AceRanks = ["S", "A", "B"];
    /// <summary>
    /// Each band becomes one grid row label, in this order.
    /// </summary>
    private static readonly IReadOnlyList<string> InheritanceBands = ["Early accel", "Delayed accel", "Late velocity", "Mid velocity"];

    /// <summary>
    /// For id 7, Label is "CM7" and Title is the zodiac's text followed by " Cup".
    /// </summary>
    public static CmMeetDraft New(int id, CmZodiacSign previousZodiac)
    {
        var schedule = new CmScheduleDraft();
        // Only the date part is used, so drafts made on the same UTC day get the same schedule
        // dates.
        CmScheduleTemplate.ApplyTo(schedule, DateTime.UtcNow.Date);

        var zodiac = CmZodiac.Next(previousZodiac);
        return new CmMeetDraft
        {
            Id = id,
            Label = $"CM{id}",
            Title = $"{zodiac} Cup",
            Zodiac = zodiac,
            Schedule = schedule,
            Conditions = new CmConditionsDraft
            {
                Weather = CmEditOptions.Weathers[0],
                Ground = CmEditOptions.Grounds[0],
                Season = CmEditOptions.Seasons[0],
                Time = CmEditOptions.Times[0],
            },
            // Three tiers a style.
            Aces = new CmAceInfoDraft
            {
                Styles = CmFormatters.Styles.Select(style => new CmStyleAcesDraft
                {
                    Style = style.Code,
                    Tiers = AceRanks.Select(rank => new CmAceTierDraft { Rank = rank }).ToList(),
                }).ToList(),
            },
            // One row per inheritance band.
            Parents = new CmParentInfoDraft
            {
                General = new CmParentGeneralDraft
                {
                    Grid = new CmInheritanceGridDraft
                    {
                        Rows = InheritanceBands.Select(band => new CmInheritanceRowDraft { Label = band }).ToList(),
                    },
                },
            },
        };
    }
}

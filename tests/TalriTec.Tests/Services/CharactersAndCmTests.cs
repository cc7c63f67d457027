/*
 * Checks character browsing and filtering, Champions Meet schedule templates and timing, new-meet
 * drafts and the deck helper functions. Character facts cover how the sort follows the filter, how
 * cards are filtered by grade, and how browse state is captured and restored. Meet facts build
 * schedules from one fixed reference instant, Day, so that their offsets can be compared exactly.
 */
using TalriTec.Abstractions;
using TalriTec.Common.Models;
using TalriTec.Services.Characters;
using TalriTec.Services.Cm;
using TalriTec.Services.Shared;

namespace TalriTec.Tests.Services;

public class CharactersAndCmTests
{
    /// <summary>
    /// Reference instant at 22:00 UTC, which is the signup time the schedule template produces for
    /// an input on the same day.
    /// </summary>
    private static readonly DateTimeOffset Day = new(2025, 1, 1, 22, 0, 0, TimeSpan.Zero);

    [Fact]
    public void BrowseFiltersByGradeAndSyncsTheSort()
    {
        var filter = new CharacterFilterState();
        filter.Aptitudes.Add(new AptitudeCriterion { Key = "Turf", MinGrade = "A" });
        // Adding an aptitude criterion switches a Newest sort to Filter with one active filter.
        Assert.Equal((BrowseSort.Filter, 1), CharacterBrowseEngine.SyncFilterSort(BrowseSort.Newest, 0, filter));
        // With the filter empty again, the sort falls back to Newest with zero filters.
        Assert.Equal((BrowseSort.Newest, 0), CharacterBrowseEngine.SyncFilterSort(BrowseSort.Filter, 1, new CharacterFilterState()));

        var a = new UmaCharacterCardSummary(1, 1, "A", "", 3) { Aptitudes = new UmaAptitudes { Turf = "A" } };
        var b = new UmaCharacterCardSummary(2, 2, "B", "", 3) { Aptitudes = new UmaAptitudes { Turf = "B" } };
        // Turf at least A keeps card 1, whose Turf is A, and drops card 2, whose Turf is B.
        var result = CharacterBrowseEngine.Compute([a, b], filter, BrowseSort.Filter, BrowseSortDirection.Descending, _ => true);
        Assert.Equal([1], result.Cards.Select(card => card.CardId));
        // Grade parsing ignores spaces and case, so " b " ranks 6. A stat bonus value of 1 is
        // labelled "Any".
        Assert.Equal((6, "Any"), (CharacterFilter.GradeRank(" b "), CharacterFilter.StatBonusLabel(1)));

        var restored = new CharacterFilterState();
        // Capturing the browse state and applying it to a fresh filter carries the aptitude
        // criteria across.
        CharacterBrowseState.Capture("x", BrowseSort.Filter, BrowseSortDirection.Ascending, filter).ApplyTo(restored);
        Assert.Equal("A", Assert.Single(restored.Aptitudes).MinGrade);
    }

    [Fact]
    public void ScheduleTemplateLaysOutTheMeet()
    {
        // A local time of 15:00 maps to Day, and the later stops fall 3, 5 and 8 days after it.
        var schedule = CmScheduleTemplate.For(new DateTime(2025, 1, 1, 15, 0, 0));
        Assert.Equal(new CmSchedule(Day, Day.AddDays(3), Day.AddDays(5), Day.AddDays(8)), schedule);
        Assert.Equal(new DateTime(2025, 1, 10), CmScheduleTemplate.EndOf(schedule).Date);
        Assert.Equal(7, CmScheduleStops.Of(schedule).Count);
        // The percentage is compared to two decimal places.
        Assert.Equal(33.33, CmTimelinePlacement.Percent(schedule, schedule.Round1), 2);

        var draft = new CmScheduleDraft();
        CmScheduleTemplate.ApplyTo(draft, new DateTime(2025, 1, 1));
        // A draft filled from the template counts as standard.
        Assert.True(CmScheduleTemplate.IsStandard(draft));
    }

    [Fact]
    public void CurrentMeetPrefersLiveThenUpcoming()
    {
        // Builds a meet whose whole schedule comes from the template for the given signup instant.
        static CmMeet Meet(int id, DateTimeOffset signup) =>
            new(id, "", "", CmZodiacSign.Capricorn, "", new CmConditions("", "", ""), CmScheduleTemplate.For(signup.UtcDateTime), [], [], null, null, []);
        var meets = new[] { Meet(1, Day.AddDays(-30)), Meet(2, Day.AddDays(20)), Meet(3, Day.AddDays(10)), Meet(4, Day.AddDays(-2)) };
        // Meet 4 signed up two days before Day and counts as live, so it wins over the upcoming
        // meets.
        Assert.Equal(4, CmMeetTiming.Current(meets, Day)!.Id);
        // With no live meet left, the nearest upcoming meet wins: meet 3, 10 days out, rather than
        // meet 2, 20 days out.
        Assert.Equal(3, CmMeetTiming.Current(meets[..3], Day)!.Id);
        // A meet with no schedule reports as undated.
        Assert.Equal(CmMeetStatus.Undated, CmMeetTiming.StatusOf(null, Day));
    }

    [Fact]
    public void NewMeetDraftFollowsThePreviousZodiac()
    {
        // Meet number 12 after a Sagittarius meet gets the Capricorn title.
        var draft = CmMeetTemplate.New(12, CmZodiacSign.Sagittarius);
        Assert.Equal(("CM12", "Capricorn Cup"), (draft.Label, draft.Title));
        // Every ace style starts with three tiers, and the general parent grid starts with four
        // rows.
        Assert.All(draft.Aces.Styles, style => Assert.Equal(3, style.Tiers.Count));
        Assert.Equal(4, draft.Parents.General.Grid.Rows.Count);
        // An empty label falls back to "Meet" followed by the number.
        Assert.Equal("Meet 3", CmMeetOption.For(3, "", "t", CmZodiacSign.Capricorn).Label);
    }

    [Fact]
    public void DeckHelpersWriteSlotsAndCount()
    {
        var deck = new CmDeckDraft();
        CmDecks.AddCard(deck, 30028, 3);
        CmDecks.AddCard(deck, 20003);
        // Removing 30028 leaves only 20003.
        CmDecks.RemoveCard(deck, 30028);
        Assert.Equal([20003], CmDecks.AllSupportIds(deck));
        // 20003 was added without a limit break and comes back from the code with 4.
        Assert.Equal([new CmDeckCard(20003, 4)], CmDecks.FromCode(CmDecks.ToCode(CmDecks.ToSlotEntries(deck))));
        // Types are counted and listed with the largest group first, whatever the input order.
        Assert.Equal("2 Speed / 1 Power", CmDecks.Composition([SupportCardType.Power, SupportCardType.Speed, SupportCardType.Speed]));
        // Groups of 2 and 3 leave one slot.
        Assert.Equal(1, CmDecks.SlotsLeft([2, 3]));
        // Each inherit repeats by its count, "Speed" becomes "spd", and speed icons come before
        // wit even though wit is listed first.
        Assert.Equal(["spd", "spd", "wit"], CmDecks.InheritIcons([new CmDeckInherit("wit", 1), new CmDeckInherit("Speed", 2)]));
        // Front comes before End, the style match ignores case, and unknown styles go last.
        Assert.Equal(["a", "c", "b"], CmDecks.InStyleOrder(["b", "a", "c"], deck => deck switch { "a" => "front", "c" => "End", _ => "" }));
    }
}

/*
 * Checks the aptitude pink-spark planner, the career-event search index and filters, the auto-run
 * skill pool, event payload counting and text formatting, and the event catalog's time window.
 * Each fact builds small in-memory inputs, calls the static helpers directly and compares the
 * results with exact expected values. No state is shared between facts.
 */
using TalriTec.Common.Models;
using TalriTec.Services.Aptitude;
using TalriTec.Services.CareerEvents;
using TalriTec.Services.Events;

namespace TalriTec.Tests.Services;

public class AptitudeAndEventsTests
{
    [Fact]
    public void PinkPlanCountsRaisesSlotsAndBudget()
    {
        // Steps 1 to 4 cost 1, 4, 7 and 10 pinks, so each extra grade step adds 3 pinks.
        Assert.Equal([1, 4, 7, 10], Enumerable.Range(1, 4).Select(AptitudePinkMath.PinksForSteps));
        Assert.Equal(2, AptitudePinkMath.SlotsForPinks(4));
        // From G, every grade from C up to G itself is reachable.
        Assert.Equal(["C", "D", "E", "F", "G"], AptitudePinkMath.ReachableTargets("G"));

        // Raising Turf from B to A is one step, so it costs 1 pink.
        var plan = AptitudePinkMath.Plan(new Dictionary<string, string> { ["Turf"] = "B" }, new Dictionary<string, string> { ["Turf"] = "A" });
        Assert.Equal(1, Assert.Single(plan.Raises).Pinks);
        // That single raise takes 1 slot, leaves 5 free slots and 15 free sparks, and stays within
        // budget.
        Assert.Equal((1, 5, 15, false), (plan.UsedSlots, plan.FreeSlots, plan.FreeSparks, plan.OverBudget));

        var gToC = new Dictionary<string, string> { ["Turf"] = "C", ["Dirt"] = "C", ["Sprint"] = "C" };
        // Three raises to C, from a start where no grades are given, go over budget.
        Assert.True(AptitudePinkMath.Plan(new Dictionary<string, string>(), gToC).OverBudget);

        var s = AptitudePinkMath.Plan(new Dictionary<string, string> { ["Mile"] = "C" }, new Dictionary<string, string> { ["Mile"] = "S" });
        // For an S target, the cost it reports for first reaching A must equal the plain C-to-A
        // pink count.
        Assert.Equal(AptitudePinkMath.Pinks("C", "A"), Assert.Single(s.STargets).ReachACost);
    }

    [Fact]
    public void SearchIndexNamesOwnersAndMatchesText()
    {
        // Events come from six separate lists, and only the first and third hold data here.
        var rows = EventSearchIndex.Build(
            [new UmaCareerEvent { Name = "b" }], [],
            [new UmaCareerEvent { Name = "A", ScenarioId = 7 }, new UmaCareerEvent { Name = "c" }], [], [], []);
        // The scenario event "A" comes before the uma event "b", so rows are not in input-list
        // order. An event with no scenario id is labelled "Scenario #?".
        Assert.Equal(["Scenario #7", "Unreleased uma", "Scenario #?"], rows.Select(row => row.OwnerName));
        // Matching ignores surrounding spaces and letter case in the query.
        Assert.True(EventSearchIndex.Matches(rows[1], " unreleased "));
        // Matching uses only the row's own owner text, so a word from another row's owner does not
        // match.
        Assert.False(EventSearchIndex.Matches(rows[1], "scenario"));

        var random = new[] { CareerEventSection.Random, CareerEventSection.Shared }
            .Select(section => new EventSearchRow(new UmaCareerEvent { Section = section }, EventOwnerKind.Uma, ""));
        // The Random and Shared sections fold into a single "Random events" title.
        Assert.Equal(["Random events"], EventSearchFilterState.SectionTitles(random));
    }

    [Fact]
    public void AutoRunMarksOnlyDifferingSkillSetsAsPicks()
    {
        // Builds a choice whose only effect is a skill hint for the given skill id.
        static UmaEventChoice Grants(int ordinal, int skill) => new()
        {
            Ordinal = ordinal,
            Outcomes = [new UmaEventOutcome { Effects = [new UmaEventEffect { Kind = EventEffectKind.SkillHint, SkillId = skill }] }],
        };
        var scenarioEvents = new List<UmaCareerEvent>
        {
            new() { Name = "pick", ScenarioId = 1, Order = 1, Choices = [Grants(1, 101), Grants(2, 102)] },
            new() { Name = "same", ScenarioId = 1, Order = 2, Choices = [Grants(1, 101), Grants(2, 101)] },
        };
        // Only the scenario event list and scenario id 1 are supplied, so the pool holds just
        // these two events.
        var pool = AutoRunPlanner.Build(new AutoRunSelection(null, [], 1), [], [], scenarioEvents,
            new Dictionary<int, UmaCharacterCardSummary>(), new Dictionary<int, UmaSupportCardSummary>(), new Dictionary<int, string>());
        // "pick" hints different skills per choice and counts as a skill choice; "same" hints
        // skill 101 on both choices and does not.
        Assert.Equal([true, false], pool.Select(pooled => pooled.IsSkillChoice));
        // Skills 101 and 102 give two distinct skills, and the repeated 101 is counted once.
        Assert.Equal(2, AutoRunPlanner.DistinctSkillCount(pool));
    }

    [Fact]
    public void PayloadsStatRowsAndTextFormatEvents()
    {
        var payload = CareerEventPayloads.For(new UmaCareerEvent
        {
            Choices = [new UmaEventChoice { Outcomes = [new UmaEventOutcome { Effects =
                [new UmaEventEffect { Kind = EventEffectKind.SkillHint, Value = 2 }, new UmaEventEffect { Kind = EventEffectKind.SkillGain, SkillId = 5 }] }] }],
        });
        // The expected 3 comes from a hint worth 2 and a skill gain on the same outcome.
        Assert.Equal(3, payload.Hints);
        // An event with no choices still counts as one branch.
        Assert.Equal(1, CareerEventPayloads.For(new UmaCareerEvent()).Branches);

        var allStats = new[] { EventEffectKind.Speed, EventEffectKind.Stamina, EventEffectKind.Power, EventEffectKind.Guts, EventEffectKind.Wit }
            .Select(kind => new UmaEventEffect { Kind = kind, Value = 10 }).ToList();
        // Equal gains on all five stats collapse into a single group flagged as all stats.
        Assert.True(Assert.Single(EventStatDisplays.GroupFrom(allStats)).IsAllStats);

        // With one choice out of one, the label reads "Outcome" instead of a numbered choice.
        Assert.Equal("Outcome", CareerEventFormatting.ChoiceLabel(1, 1));
        // A slash between values is written out as "or".
        Assert.Equal("+10 or +20", CareerEventFormatting.ValueDisplay(0, "+10/+20"));
        // A leading ※ marker is removed from branch text.
        Assert.Equal("foo", CareerEventFormatting.BranchLabel("※foo"));
        var races = new Dictionary<int, string>();
        // A G1 win count of 1 reads as "any" G1 race, and the race name dictionary is left empty.
        Assert.Equal("Win any G1 race", CareerEventFormatting.ConditionText(new UmaEventCondition { Kind = EventConditionKind.WinG1Count, Count = 1 }, races));
        // Fan counts are written with thousands separators.
        Assert.Equal("Have at least 100,000 fans", CareerEventFormatting.ConditionText(new UmaEventCondition { Kind = EventConditionKind.ReachFans, Count = 100000 }, races));
    }

    [Fact]
    public void EventWindowEndIsExclusive()
    {
        var slug = EventCatalog.AimForStarsSlug;
        // An instant inside the window counts as active.
        Assert.True(EventCatalog.IsActive(slug, new DateTimeOffset(2026, 6, 25, 0, 0, 0, TimeSpan.Zero)));
        // The later instant, which the fact's name treats as the window end, reads as inactive, so
        // the end bound is excluded.
        Assert.False(EventCatalog.IsActive(slug, new DateTimeOffset(2026, 7, 15, 0, 0, 0, TimeSpan.Zero)));
    }
}

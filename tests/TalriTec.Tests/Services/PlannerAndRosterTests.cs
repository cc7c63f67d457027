/*
 * Checks Trackblazer epithet evaluation and the share summary, planner formatters, the roster
 * ingest queue and its option labels, and chained browse ordering. Epithets are built by one
 * helper and evaluated against race selections given as race id and turn pairs. The ingest queue
 * reads saved levels and records key presses through two callbacks, so the fact can inspect both.
 */
using TalriTec.Common.Models;
using TalriTec.Services.Planner;
using TalriTec.Services.Roster;
using TalriTec.Services.Shared;

namespace TalriTec.Tests.Services;

public class PlannerAndRosterTests
{
    /// <summary>
    /// A reward amount of 10 gets a stat count of 3 and any other amount gets 1. Giving a type also
    /// sets that type's count to 1.
    /// </summary>
    private static TrackblazerEpithet Epithet(string name, int amount, List<string>? needs = null, List<TrackblazerRaceRef>? races = null,
        string? type = null, string? category = null) =>
        new(name, 1, new TrackblazerReward("stat_boost", amount, amount == 10 ? 3 : 1, null, null, null), needs ?? [], [], races ?? [], [], null!,
            type, type is null ? null : 1, category, [], null);

    [Fact]
    public void EpithetsResolveDependenciesAndTotalStats()
    {
        List<TrackblazerEpithet> epithets =
        [
            Epithet("Both", 0, needs: ["Dirt G1", "Derby"]),
            Epithet("Dirt G1", 10, type: "win_count", category: "G1 Dirt"),
            Epithet("Derby", 5, races: [new TrackblazerRaceRef(1, "y2")]),
        ];
        List<UmaRace> races = [new() { Id = 1, GradeLabel = "G1", Ground = "Turf" }, new() { Id = 2, GradeLabel = "G1", Ground = "Dirt" }];

        // Races 2 (G1 Dirt, turn 20) and 1 (turn 35) satisfy "Dirt G1" and "Derby", which in turn
        // satisfy "Both".
        var all = TrackblazerEpithetEvaluator.Evaluate(epithets, [(2, 20), (1, 35)], races);
        Assert.All(all, result => Assert.True(result.Active));
        // 35 is 10 × 3 for "Dirt G1" plus 5 for "Derby"; "Both" adds 0.
        Assert.Equal(35, TrackblazerEpithetEvaluator.TotalStatPoints(all));

        var early = TrackblazerEpithetEvaluator.Evaluate(epithets, [(2, 20), (1, 10)], races);
        // At turn 10, race 1 does not meet Derby's "y2" requirement, so Derby drops out and "Both"
        // loses one of its prerequisites.
        Assert.Equal([false, true, false], early.Select(result => result.Active));
        // Only "Dirt G1" is active, worth 10 × 3 = 30 stats.
        Assert.Equal("2 races · +30 stats from 1 epithet", PlannerShareSummary.Description(2, early));
    }

    [Fact]
    public void PlannerFormattersComputeBonusesAndTurns()
    {
        // A G1 race gives 67 at 50 and 70 at 55.
        Assert.Equal((67, 70), (PlannerFormatters.SkillPointGain("G1", 50), PlannerFormatters.SkillPointGain("G1", 55)));
        Assert.Equal("Short", PlannerFormatters.DistanceCategory(1400));
        Assert.Equal(30, PlannerFormatters.RaceBonusTotal(10, CleatHammer.Silver));
        // The turn from these arguments is 35, and the next line turns it back into a label.
        Assert.Equal(35, PlannerFormatters.GetTurn(1, 5, 0));
        Assert.Equal("Classic Early Jun", PlannerFormatters.TurnLabel(35));
        var goal = new UmaCareerGoal { Options = [new UmaCareerGoalOption { Kind = CareerGoalKind.FanCount, FanCount = 600000 }] };
        Assert.Equal("≥ 600,000 Fans", PlannerFormatters.GoalPillText(goal));
    }

    [Fact]
    public void IngestQueueResumesAfterTheLastLoggedItemAndRecordsKeys()
    {
        int?[] saved = [4, null, 2, null];
        var recorded = new List<(string, int?)>();
        var items = new[] { "a", "b", "c", "d" };
        // Saved levels by item are a = 4, b = none, c = 2 and d = none.
        var queue = new RosterIngestQueue<string>(RosterIngestOptions.All, item => saved[Array.IndexOf(items, item)],
            (item, level) => { recorded.Add((item, level)); return Task.CompletedTask; });
        queue.Load(items);
        queue.ResumeAtHead();
        // The last item with a saved level is c at index 2, so the queue resumes at d, index 3.
        Assert.Equal(3, queue.Index);

        queue.HandleKeyAsync("1", repeat: false).Wait();
        queue.HandleKeyAsync("2", repeat: true).Wait();
        // Key "1" records level 4 for d, and the repeated press of "2" records nothing.
        Assert.Equal([("d", (int?)4)], recorded);

        Assert.Equal(2, RosterIngestOptions.IndexForLimitBreak(0));
        // Limit break 7 is shown as 4 LB, and 0 stars as 1★.
        Assert.Equal("4 LB", RosterIngestOptions.LabelForLimitBreak(7));
        Assert.Equal("1★", UmaRosterIngestOptions.LabelForStars(0));
    }

    [Fact]
    public void BrowseOrderingChainsStableKeys()
    {
        var source = new[] { "cc", "a", "bb", "d" };
        // The inner chain sorts by length, descending; the outer chain breaks ties alphabetically.
        var ordered = BrowseOrdering.Chain(source, BrowseOrdering.Chain(source, null, s => s.Length, BrowseSortDirection.Descending),
            s => s, BrowseSortDirection.Ascending);
        // The two-letter strings come first as bb then cc, followed by a then d.
        Assert.Equal(["bb", "cc", "a", "d"], ordered);
    }
}

/*
 * Checks skill condition phrasing, trigger tags, skill mechanics diffs, small skill and support
 * lookups, the activation solver and track geometry. The solver and geometry facts share
 * TrackGeometry.SampleCourse, a 2500 m course whose expected spans are given in metres. Other
 * facts pass plain condition strings and compare the output text.
 */
using TalriTec.Common.Models;
using TalriTec.Services.Skills;
using TalriTec.Services.Supports;
using TalriTec.Services.Track;

namespace TalriTec.Tests.Services;

public class SkillsAndTrackTests
{
    [Theory]
    [InlineData("distance_rate>=50", "in the second half of the race")]
    [InlineData("order<=3", "in the top 3")]
    [InlineData("track_id==10006", "at Tokyo")]
    [InlineData("always==1", "")]
    [InlineData("foo_bar>=5", "foo bar ≥ 5")]
    public void HumanizerPhrasesConditions(string term, string text) => Assert.Equal(text, SkillConditionHumanizer.Humanize(term));

    [Fact]
    public void TriggerTagsMatchParsedConditions()
    {
        // Conditions are split on both & and @, so terms from both strings are tested.
        var terms = SkillTriggerTags.Parse(["phase_random==2&order_rate<=50", "always==1@hp_per<30"]);
        // Matching tags come out in the order of SkillTriggerTags.All.
        Assert.Equal(["Final leg", "Near the front", "Low stamina"],
            SkillTriggerTags.All.Where(tag => tag.Matches(terms)).Select(tag => tag.Label));
    }

    [Fact]
    public void MechanicsDiffFindsConditionAndTimingChanges()
    {
        static UmaSkill Skill(string condition, double duration) =>
            new() { Triggers = [new UmaSkillTrigger { Condition = condition, DurationSeconds = duration }] };
        var condition = Assert.Single(Assert.Single(SkillMechanicsDiff.Compute(Skill("distance_rate>=50", 3), Skill("distance_rate>=60", 3)).Triggers).Conditions);
        // A changed threshold is one modified condition that carries both the new and the previous
        // raw text.
        Assert.Equal((SkillChangeKind.Modified, "distance_rate>=60", "distance_rate>=50"), (condition.Kind, condition.Raw, condition.PreviousRaw));
        // A duration change from 3 to 5 seconds appears as a timing change.
        Assert.Single(Assert.Single(SkillMechanicsDiff.Compute(Skill("x==1", 3), Skill("x==1", 5)).Triggers).Timings);
        Assert.True(SkillMechanicsDiff.Compute(Skill("x==1", 3), Skill("x==1", 3)).IsEmpty);
    }

    [Fact]
    public void SmallSkillAndSupportLookups()
    {
        // The value is shown to four decimals, and 2.25 s rounds up to 2.3 s.
        Assert.Equal(("0.1235", "2.3 s"), (SkillFormatters.Value(0.12345), SkillFormatters.Duration(2.25)));
        Assert.Equal(SkillTier.Unique, SkillTierVisuals.From(3));
        Assert.Equal(("Special", "Skills & hints"), (SupportEffectGroups.For(27), SupportEffectGroups.For(30)));
        Assert.Equal(SkillType.Debuff, SkillTypes.Classify([13, 9]));
        // An unknown track id falls back to "Track" followed by the id.
        Assert.Equal("Track 10301", TrackVenues.Name(10301));
    }

    [Fact]
    public void ActivationSolverPlacesConditionsOnTheCourse()
    {
        var course = TrackGeometry.SampleCourse;
        // Rounds each stretch to one decimal so that fractional bounds compare exactly.
        static (double, double)[] Spans(SkillActivation activation) => [.. activation.Stretches.Select(s => (Math.Round(s.Start, 1), Math.Round(s.End, 1)))];

        // 50% and 75% of 2500 m give 1250 to 1875.
        Assert.Equal([(1250d, 1875d)], Spans(SkillActivationSolver.Solve(["distance_rate>=50&distance_rate<=75"], course)));
        var corner = SkillActivationSolver.Solve(["is_finalcorner==1&order<=3@remain_distance<=200"], course);
        // Alternatives joined by @ are merged, so the final-corner span and the last 200 m give
        // one stretch from 1950 to 2500.
        Assert.Equal([(1950d, 2500d)], Spans(corner));
        // Order cannot be placed on the course and is returned among Others.
        Assert.Equal(["order<=3"], corner.Others);
        // Phase 1 starts at 2500 / 6 ≈ 416.7 m, and only its corner stretches are kept.
        Assert.Equal([(416.7, 496d), (875d, 1375d)], Spans(SkillActivationSolver.Solve(["phase==1&corner!=0"], course)));
        // A condition naming another track id gives no stretches.
        Assert.Empty(SkillActivationSolver.Solve(["track_id==10006&distance_rate>=50"], course).Stretches);
        var anywhere = SkillActivationSolver.Solve(["order<=3"], course);
        Assert.Equal([(0d, 2500d)], Spans(anywhere));
        // With no positional term, the whole course is returned and the result is not positional.
        Assert.False(anywhere.Positional);
    }

    [Fact]
    public void GeometryBuildsLegsAndTheHomeStraight()
    {
        // For 2400 m, the legs end at 1/6, 2/3, 5/6 and the full distance.
        Assert.Equal([(0d, 400d), (400d, 1600d), (1600d, 2000d), (2000d, 2400d)], TrackGeometry.BuildLegs(2400).Select(leg => (leg.Start, leg.End)));
        var home = TrackGeometry.BuildSegments(TrackGeometry.SampleCourse).Single(segment => segment.Kind == TrackSegmentKind.HomeStraight);
        // The home straight is the last 310 m of the 2500 m course.
        Assert.Equal((2190d, 2500d), (home.Start, home.End));
        // A 2500 m, right-handed turf race at Nakayama matches the sample course under key "k".
        var key = Assert.Single(TrackRaceMatcher.Match(new Dictionary<string, TrackCourse> { ["k"] = TrackGeometry.SampleCourse },
            [new UmaRace { Id = 1, TrackName = "Nakayama", Distance = 2500, Ground = "Turf", Direction = "Right" }]));
        Assert.Equal("k", key.Key);
    }
}

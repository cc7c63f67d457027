using System.Text.Json;
using Microsoft.Extensions.Logging.Abstractions;
using TalriTec.Abstractions;
using TalriTec.Common.Models;
using TalriTec.Data.Support;
using TalriTec.Services.Veterans;

namespace TalriTec.Tests.Veterans;

public class ScreenshotImportTests
{
    internal static readonly IReadOnlyList<UmaCharacterCardSummary> Cards =
        [new(100101, 1001, "Special Week", "Special Dreamer", 3), new(100201, 1002, "Silence Suzuka", "Innocent Silence", 3)];
    internal static readonly Dictionary<int, UmaSkillSummary> Skills = new()
    {
        [200011] = new(200011, "Right-Handed", "", 1, "", 1, 100),
        [200021] = new(200021, "Left-Handed", "", 1, "", 1, 100),
    };
    internal static readonly IReadOnlyList<UmaSpark> Sparks =
    [
        new() { GroupId = 301, Name = "Right-Handed", Kind = SparkKind.Skill },
        new() { GroupId = 302, Name = "Arima Kinen", Kind = SparkKind.Race },
        new() { GroupId = 100201, Name = "Innocent Silence", Kind = SparkKind.Unique },
    ];
    static readonly ReadRect Box = new(0, 0, 10, 10);
    static string Signature(Func<int, int> value) => string.Concat(Enumerable.Range(0, 48).Select(i => value(i).ToString("x2")));

    /// <summary>The tile catalogue as the app loads it, from the static data file.</summary>
    static IReadOnlyDictionary<int, SupportTileHash> Tiles()
    {
        var folder = Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "Data", "static")).FullName;
        File.WriteAllText(Path.Combine(folder, "support-card-hashes.json"), JsonSerializer.Serialize(new[]
        {
            new SupportTileHash { Id = 30028, Hash = "0000000000000000", Signature = Signature(i => i * 5) },
            new SupportTileHash { Id = 30029, Hash = "ffffffffffffffff", Signature = Signature(i => (47 - i) * 5) },
        }));
        return new SupportTileCatalog(new StaticDataFiles(new DataPaths())).Tiles;
    }

    static ReadSparkRow Row(string text, string kind, int stars, int y, double starsConfidence = 0.9) =>
        new(text, kind, stars, starsConfidence, 0.9, 0, 0, Box) { ContentY = y };

    /// <summary>A career read on two tabs: skills with the deck and record, then the sparks of the trainee and a parent.</summary>
    internal static ScreenshotReview Review()
    {
        var careerInfo = new ScreenshotReading(true, false, new("Special Week", 0.9, Box), new("Special Dreamer", 0.9),
            new("12,345", 0.9, Box), [new("600", 0.9), new("500", 0.9), new("700", 0.9), new("300", 0.9), new("45", 0.9, Box)],
            [new("Turf", "A", "A", 0.9), new("Mile", "B", "B", 0.2, Box)],
            [new("Right-Handed Lvl 1", 1, "", 0, 0.9, Box)], null)
        {
            Tab = "CareerInfo",
            Deck = [new ReadSupportTile(0, "0000000000000001", 2, "Lv 40", false, 0.9) { Signature = Signature(i => i * 5 + 3) }],
            Races = new("12", 0.9, Box),
            Wins = new("5", 0.9),
        };
        var inspiration = careerInfo with
        {
            Tab = "Inspiration", Skills = [], Deck = [],
            Sparks =
            [
                Row("This uma", "Section", 0, 0), Row("Speed", "Stat", 3, 40), Row("Turf", "Aptitude", 2, 80),
                Row("Right-Handed", "White", 1, 120), Row("Power", "Stat", 2, 160, starsConfidence: 0.3),
                Row("Innocent Silence", "Unique", 1, 200), Row("Arima Kinen", "White", 2, 240),
            ],
        };
        ScreenshotReading[] readings = [careerInfo, inspiration];
        var tiles = Tiles();
        var matches = readings.Select((reading, shot) => ScreenshotMatcher.Match(reading, Cards, Skills, shot, tiles)).ToList();
        return ScreenshotReview.Of(ScreenshotMerge.Of(matches), SparkStitcher.Stitch(readings, Sparks), Cards);
    }

    [Fact]
    public async Task ReadingsBecomeARecordWithItsParent()
    {
        var review = Review();
        Assert.Equal(3, review.CheckCount); // Wit 45, Mile's faint badge, the parent's Power stars
        Assert.Equal(8, review.UnreadCount); // the eight grades never read

        var state = new VeteranState(new MemoryStorage(), NullLogger<VeteranState>.Instance);
        await state.EnsureLoadedAsync();
        var blank = new Veteran("v1", 0, "", 0, VeteranStats.Empty, VeteranBuild.Empty, VeteranRaceRecord.Empty, [], [],
            ["", ""], DateTimeOffset.UtcNow);
        await state.ImportAsync(blank);

        var record = await VeteranImport.ApplyAsync(state, blank, review.Result(), Skills);

        Assert.Equal((100101, 12345), (record.CardId, record.Rating));
        Assert.Equal(new VeteranStats(600, 500, 700, 300, 45), record.Stats);
        Assert.Equal(("A", "B", ""), (record.Build.Turf, record.Build.Mile, record.Build.Dirt));
        Assert.Equal([200011], record.SkillIds);
        Assert.Equal(new VeteranDeckCard(30028, 2, false), record.Deck[0]);
        Assert.Equal(new VeteranRaceRecord(12, 5, 0), record.Record);
        Assert.Equal((new LegacySpark("Speed", 3), new LegacySpark("Turf", 2)), (record.Sparks.Blue, record.Sparks.Pink));
        Assert.Equal([new LegacyWhiteSpark(301, 1)], record.Sparks.Whites);
        var parent = state.Find(record.ParentIds[0])!;
        Assert.Equal("", record.ParentIds[1]);
        Assert.Equal((100201, VeteranOrigin.Lineage), (parent.CardId, parent.Origin));
        Assert.Equal(new LegacySpark("Power", 2), parent.Sparks.Blue);
        Assert.Equal([new LegacyWhiteSpark(302, 2)], parent.Sparks.Whites);
    }

    [Fact]
    public void IssuesListWhatIsInDoubtAndTheirActionsChangeTheReview()
    {
        var review = Review();
        var issues = ReviewIssues.For(review, Cards, Skills, [], Sparks);

        Assert.Equal(9, issues.Count(issue => issue.Kind == ReviewIssueKind.Grade));
        var wit = Assert.Single(issues, issue => issue.Kind == ReviewIssueKind.Stat);
        var power = Assert.Single(issues, issue => issue.Kind == ReviewIssueKind.Spark);
        Assert.Equal(("Wit", MatchQuality.Plausible), (wit.Label, wit.Quality));
        Assert.Equal(("Parent stat spark", "Power 2*"), (power.Label, power.Reading));
        Assert.Null(issues.Single(issue => issue.Label == "Dirt").Source);

        wit.Enter!("48");
        issues.Single(issue => issue.Label == "Mile").Choices.Single(choice => choice.Label == "A").Apply();
        power.Confirm!();
        Assert.Equal((48, "A", 0), (review.Stats!.Wisdom, review.Build!.Mile, review.CheckCount));
        Assert.Equal(8, ReviewIssues.For(review, Cards, Skills, [], Sparks).Count);

        var everything = ReviewIssues.For(review, Cards, Skills, [], Sparks, everything: true);
        everything.Single(issue => issue.Kind == ReviewIssueKind.Skill).Drop!();
        everything.Single(issue => issue.Kind == ReviewIssueKind.DeckSlot).Drop!();
        everything.Single(issue => issue.Reading == "Power 2*").Drop!();
        var result = review.Result();
        Assert.Empty(result.SkillIds);
        Assert.False(result.Fields.HasFlag(ScreenshotFields.Deck));
        Assert.Equal(LegacySpark.Empty, result.Parents[0].Sparks.Blue);
    }
}

/// <summary>The veteran store kept in memory.</summary>
sealed class MemoryStorage : IVeteranStorage
{
    public List<Veteran> Saved { get; set; } = [];
    public Task<IReadOnlyList<Veteran>> GetAllAsync() => Task.FromResult<IReadOnlyList<Veteran>>(Saved.ToList());
    public Task SaveAllAsync(IReadOnlyList<Veteran> umas)
    {
        Saved = umas.ToList();
        return Task.CompletedTask;
    }
}

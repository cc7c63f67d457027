/*
 * Tests the veteran library: capture bundles written as zip archives, dataset stamps, family trees
 * and inheritance totals, rank labels, the stored veteran state, aptitude seeding, and how matched
 * sparks split between the trainee and its parents. Bundle writes an in-memory zip holding the
 * bundle file, one career manifest and one frame. VeteranBundleReader must open it only at a
 * version it accepts. CountingData answers IUmaDataClient calls through DispatchProxy, so a
 * DatasetStamp can be built with no data source. The lineage test reuses the cards and sparks of
 * ScreenshotImportTests.
 */
using System.IO.Compression;
using System.Reflection;
using System.Text.Json;
using Microsoft.Extensions.Logging.Abstractions;
using TalriTec.Abstractions;
using TalriTec.Common;
using TalriTec.Common.Models;
using TalriTec.Services.Veterans;

namespace TalriTec.Tests.Veterans;

public class VeteranLibraryTests
{
    /// <summary>
    /// A minimal record with an id, a card, parent ids and optional sparks, and no date.
    /// </summary>
    static Veteran Uma(string id, int cardId, string[] parents, LegacySparks? sparks = null) =>
        new(id, cardId, "", 0, VeteranStats.Empty, VeteranBuild.Empty, VeteranRaceRecord.Empty, [], [], parents, null)
        {
            Sparks = sparks ?? LegacySparks.Empty,
        };

    /// <summary>
    /// Sparks with a blue spark, an empty pink one and the given whites.
    /// </summary>
    static LegacySparks Blue(string key, int stars, params LegacyWhiteSpark[] whites) =>
        new(new LegacySpark(key, stars), LegacySpark.Empty) { Whites = whites };

    /// <summary>
    /// Serializes value with UmaJson.Options into a new entry. Disposing the entry stream finishes
    /// that entry; in Create mode the archive needs that before another entry can be opened.
    /// </summary>
    static void Write(ZipArchive zip, string name, object value)
    {
        using var stream = zip.CreateEntry(name).Open();
        JsonSerializer.Serialize(stream, value, UmaJson.Options);
    }

    /// <summary>
    /// version replaces the bundle's own Version, so the same bundle can be written as an accepted
    /// version or a refused one.
    /// </summary>
    static MemoryStream Bundle(int version, VeteranBundle bundle, CareerManifest manifest)
    {
        var content = new MemoryStream();
        // leaveOpen keeps content usable after the archive is disposed, and that disposal writes
        // the zip directory. Position is then rewound so the reader starts at the beginning.
        using (var zip = new ZipArchive(content, ZipArchiveMode.Create, leaveOpen: true))
        {
            Write(zip, VeteranBundle.FileName, bundle with { Version = version });
            // The manifest goes under careers/c1, the folder the first career names.
            Write(zip, "careers/c1/" + CareerManifest.FileName, manifest);
            using var frame = zip.CreateEntry("careers/c1/shot0.png").Open();
            // Three bytes, read back byte for byte by FrameOf.
            frame.Write([1, 2, 3]);
        }
        content.Position = 0;
        return content;
    }

    [Fact]
    public void BundleReaderOpensTheCaptureZipAndRefusesOtherVersions()
    {
        // c1's parents are p1 and c2, and c2 is itself one of the careers in the bundle.
        var child = Uma("c1", 100101, ["p1", "c2"]);
        var records = new[] { child, Uma("c2", 100201, ["", ""]), Uma("p1", 100201, ["", ""]) }.ToDictionary(uma => uma.Id);
        // Only parents that are not among the given careers are kept, so c2 drops out and p1
        // remains.
        var lineage = VeteranBundle.LineageOf([child, records["c2"]], id => records.GetValueOrDefault(id));
        Assert.Equal(["p1"], lineage.Select(uma => uma.Id));

        var stamp = new DatasetStamp(2, 3, 4, 5);
        var reading = ScreenshotReading.NotFound with { Tab = "Skills", Rating = new ReadValue("12345", 0.9) };
        // The second career names no folder, so it has no readings and no frames.
        var bundle = new VeteranBundle(VeteranBundle.CurrentVersion, ScreenshotContract.Version, stamp, DateTimeOffset.UtcNow,
            [new BundleCareer(child, DateTimeOffset.UtcNow, 1, 0, "careers/c1"), new BundleCareer(records["c2"], DateTimeOffset.UtcNow, 0, 0)],
            lineage);
        var manifest = new CareerManifest(ScreenshotContract.Version, [new CareerManifestShot("shot0.png", "Skills", reading)]);

        // Written as version 2, which opens; the same bundle at version 1 throws below.
        using (var reader = VeteranBundleReader.Open(Bundle(2, bundle, manifest)))
        {
            var careers = reader.Bundle.Careers;
            Assert.Equal(("c1", false, true), (careers[0].Record.Id, careers[0].IsSettled, careers[1].IsSettled));
            Assert.Equal(["p1", "c2"], careers[0].Record.ParentIds);
            Assert.True(reader.MatchesDataset(stamp));
            // The reading comes from the manifest, so Tab and Rating survive the JSON round trip.
            Assert.Equal(("Skills", "12345"), (reader.ReadingsOf(careers[0])[0].Tab, reader.ReadingsOf(careers[0])[0].Rating.Text));
            Assert.Equal(["shot0.png"], reader.FilesOf(careers[0]));
            Assert.Equal([1, 2, 3], reader.FrameOf(careers[0], "shot0.png"));
            Assert.Empty(reader.ReadingsOf(careers[1]));
            // A career with no folder gives an empty list and a null frame rather than an error.
            Assert.Null(reader.FrameOf(careers[1], "shot0.png"));
        }
        Assert.Throws<VeteranBundleVersionException>(() => VeteranBundleReader.Open(Bundle(1, bundle, manifest)));
    }

    /// <summary>Answers the two calls a dataset stamp makes.</summary>
    public class CountingData : DispatchProxy
    {
        /// <summary>
        /// Only two methods are answered. Any other call throws NotSupportedException naming it, so
        /// a stamp that calls more fails the test.
        /// </summary>
        protected override object? Invoke(MethodInfo? method, object?[]? args) => method!.Name switch
        {
            nameof(IUmaDataClient.GetCountsAsync) => Task.FromResult(new UmaDatasetCounts(2, 3, 4)),
            nameof(IUmaDataClient.GetSparksAsync) => Task.FromResult<IReadOnlyList<UmaSpark>>([new UmaSpark(), new UmaSpark()]),
            _ => throw new NotSupportedException(method.Name),
        };
    }

    [Fact]
    public async Task DatasetStampCountsCardsSupportsSkillsAndSparks()
    {
        // DispatchProxy.Create builds an IUmaDataClient whose every call goes to Invoke.
        var stamp = await DatasetStamp.OfAsync(DispatchProxy.Create<IUmaDataClient, CountingData>());
        // The three counts pass through as they are, and the sparks count by their number: two
        // empty sparks give 2.
        Assert.Equal(new DatasetStamp(2, 3, 4, 2), stamp);
    }

    [Fact]
    public void LineageAndInheritanceSumTheFamily()
    {
        var grand = Uma("g1", 100301, ["", ""], Blue("Speed", 2, new LegacyWhiteSpark(301, 1)));
        var parent = Uma("p1", 100201, ["g1", "c1"], Blue("Speed", 3, new LegacyWhiteSpark(301, 2)));
        var child = Uma("c1", 100101, ["p1", "gone"], Blue("Power", 1, new LegacyWhiteSpark(303, 1)));
        // The chain runs g1, then p1, then c1. p1's second parent is c1 itself, c1's second parent
        // has no record, and d lists c1 as its parent, making d a descendant.
        var records = new[] { grand, parent, child, Uma("x", 100101, []), Uma("d", 100101, ["c1"]) }.ToDictionary(uma => uma.Id);
        var cards = ScreenshotImportTests.Cards.ToDictionary(card => card.CardId);
        var sparks = ScreenshotImportTests.Sparks.ToDictionary(spark => spark.GroupId);

        // One branch per parent slot, each with the parent and its two grandparents.
        var branches = Lineage.Of(child, records, cards);
        Assert.Equal(("Silence Suzuka", "g1"), (branches[0].Parent.Name, branches[0].Grandparents[0].Name));
        Assert.Null(branches[0].Grandparents[1]); // the loop back to the child reads as no one
        // The "gone" parent has no record, so its branch is not set.
        Assert.False(branches[1].IsSet);
        // Totals sum the parents and grandparents but not c1 itself: Speed 3 from p1 plus Speed 2
        // from g1 gives 5, and c1's own Power 1 is left out.
        Assert.Equal([new LineageTotal("Speed", 5)], Lineage.Totals(child, records, cards).Blue);
        // Of x, c1, g1, p1 and d, only x is neither c1 nor related to it.
        Assert.Equal(["x"], Lineage.Linkable("c1", records).Select(uma => uma.Id)); // not itself, its ancestors or descendants

        // Unlike Totals above, Inheritance covers the record and its parents only.
        var view = Inheritance.Of(child, records, cards, sparks);
        // The missing second parent adds no second Legacy member.
        Assert.Equal(["This uma", "Legacy 1"], view.Pool.Select(member => member.Role));
        // p1's 301 at 2 stars is named "Right-Handed" from the catalogue. c1's 303 is not in the
        // catalogue, so it falls back to "Spark 303". g1's white is outside the pool.
        Assert.Equal([("Right-Handed", 2), ("Spark 303", 1)], view.Combined.Select(white => (white.Name, white.Stars)));
        // The combined whites add up to 2 + 1 = 3 stars.
        Assert.Equal(3, view.WhiteStars);
        Assert.Equal([new LineageTotal("Speed", 3), new LineageTotal("Power", 1)], view.Totals.Blue); // itself and its parents
    }

    [Fact]
    public void RanksFollowTheRatingAndStatThresholds()
    {
        // -5 and 299 both give G. 12099 is still A and 12100 starts A+. TopRating gives US9.
        Assert.Equal(("G", "G", "A", "A+", "US9"), (VeteranRanks.Label(VeteranRanks.OfRating(-5)), VeteranRanks.Label(VeteranRanks.OfRating(299)),
            VeteranRanks.Label(VeteranRanks.OfRating(12099)), VeteranRanks.Label(VeteranRanks.OfRating(12100)),
            VeteranRanks.Label(VeteranRanks.OfRating(VeteranRanks.TopRating))));
        // 1200 is the last SS+, 1201 the first UG and 1215 UG1, while 5000 stops at US9.
        Assert.Equal(("SS+", "UG", "UG1", "US9"), (VeteranRanks.Label(VeteranRanks.OfStat(1200)), VeteranRanks.Label(VeteranRanks.OfStat(1201)),
            VeteranRanks.Label(VeteranRanks.OfStat(1215)), VeteranRanks.Label(VeteranRanks.OfStat(5000))));
    }

    [Fact]
    public async Task StateLoadsAddsFindsDeletesAndPersists()
    {
        // The seeded record has no parent ids at all.
        var storage = new MemoryStorage { Saved = [Uma("old", 100101, [])] };
        await using var state = new VeteranState(storage, NullLogger<VeteranState>.Instance);
        Assert.Null(await state.CreateAsync()); // nothing is added before the store is loaded

        await state.EnsureLoadedAsync();
        // Loading pads the empty parent list to two empty ids.
        Assert.Equal(["", ""], state.Find("old")!.ParentIds);
        // CreateLineageAsync returns an id, which Find and FindLineage resolve to the same object.
        // FindLineage matches on card and sparks, so Speed 3 finds nothing.
        var lineage = await state.CreateLineageAsync(100201, Blue("Speed", 2));
        var manual = await state.CreateAsync();
        // Importing an existing id replaces that record, so "old" ends up with card 100201 and
        // keeps its Career origin.
        await state.ImportAsync(Uma("old", 100201, ["", ""]));
        // Deleting the manual record leaves only the lineage record and "old" to save.
        await state.DeleteAsync(manual!);
        Assert.Same(state.Find(lineage!), state.FindLineage(100201, Blue("Speed", 2)));
        Assert.Null(state.FindLineage(100201, Blue("Speed", 3)));

        // FlushAsync writes to storage. Each saved deck comes out padded to six slots, although
        // the records were built with none.
        await state.FlushAsync();
        Assert.Equal([(lineage, VeteranOrigin.Lineage, 6), ("old", VeteranOrigin.Career, 6)],
            storage.Saved.Select(uma => (uma.Id, uma.Origin, uma.Deck.Count)));
        Assert.Equal(100201, storage.Saved[1].CardId);
    }

    [Fact]
    public void BuildSeedFillsOnlyTheBlankAptitudes()
    {
        var aptitudes = new UmaAptitudes { Turf = "A", Dirt = "G", Sprint = "C", Mile = "B", Medium = "A", Long = "B", Front = "C", Pace = "A", Late = "B", End = "E" };
        // Only Turf is set, to S; every other aptitude is blank.
        var build = VeteranBuild.Empty.With("Turf", "S");

        // Only blank fields take the aptitudes, so Turf keeps S while Dirt and End take G and E.
        var seeded = VeteranBuildSeed.From(build, aptitudes);
        Assert.Equal(("S", "G", "E"), (seeded.Turf, seeded.Dirt, seeded.End));
        // With no aptitudes, the same instance comes back.
        Assert.Same(build, VeteranBuildSeed.From(build, null));
        // Before seeding there are blanks to fill; afterwards there are none.
        Assert.Equal((true, false), (VeteranBuildSeed.CanFill(build, aptitudes), VeteranBuildSeed.CanFill(seeded, aptitudes)));
        // Reset is offered while the build differs from Baseline (Turf S against A), and not once
        // it equals it.
        Assert.Equal((true, false), (VeteranBuildSeed.CanReset(seeded, aptitudes), VeteranBuildSeed.CanReset(VeteranBuildSeed.Baseline(aptitudes), aptitudes)));
    }

    [Fact]
    public void SparkImportSplitsTheTraineeFromItsParents()
    {
        // Local factory for Confident matched sparks that reuses key for its text fields.
        MatchedSpark Spark(string kind, int groupId, string key, int stars) => new(kind, groupId, key, key, stars, MatchQuality.Confident, key);
        // The flag marks trainee groups. The first trainee group becomes the trainee. The later
        // one, whose Unique 999 is no card in Cards, becomes a parent with card 0. The unflagged
        // group takes card 100201 from its Unique.
        MatchedSparkGroup[] groups =
        [
            new(false, Spark("Stat", 0, "Guts", 1), null, Spark("Unique", 100201, "", 1), [Spark("White", 301, "", 2)]),
            new(true, Spark("Stat", 0, "Speed", 3), Spark("Aptitude", 0, "Mile", 0), null, [Spark("White", 0, "", 1), Spark("White", 302, "", 1)]),
            new(true, null, null, Spark("Unique", 999, "", 1), []),
        ];

        var (trainee, parents) = SparkImport.Convert(groups, ScreenshotImportTests.Cards);

        Assert.Equal(new LegacySpark("Speed", 3), trainee!.Blue);
        Assert.Equal(LegacySpark.Empty, trainee.Pink); // no stars is no spark
        // The white with group 0 is dropped and only 302 is kept.
        Assert.Equal([new LegacyWhiteSpark(302, 1)], trainee.Whites);
        Assert.Equal([100201, 0], parents.Select(parent => parent.CardId)); // a second trainee group stands as a parent
        Assert.Equal([new LegacyWhiteSpark(301, 2)], parents[0].Sparks.Whites);
        Assert.Equal(new LegacySpark("Guts", 1), parents[0].Sparks.Blue);
    }
}

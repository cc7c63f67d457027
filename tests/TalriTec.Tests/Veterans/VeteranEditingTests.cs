/*
 * Checks the small static helpers behind veteran editing: skill candidates and upgrades, browse
 * search and sort, grade stepping, screenshot framing, white-spark search, deck slot conversion
 * and stat columns. Each test builds its own data and shares no state with the others.
 */
using TalriTec.Abstractions;
using TalriTec.Common.Models;
using TalriTec.Services.Veterans;

namespace TalriTec.Tests.Veterans;

public class VeteranEditingTests
{
    /// <summary>
    /// 200011 and 200012 list each other as variants. That is what lets 200012 show up as an
    /// upgrade and replace 200011 when recorded.
    /// </summary>
    static readonly Dictionary<int, UmaSkillSummary> Skills = new()
    {
        [200011] = new(200011, "Right-Handed ○", "", 1, "", 1, 100) { VariantIds = [200012] },
        [200012] = new(200012, "Right-Handed ◎", "", 1, "", 1, 100) { VariantIds = [200011] },
        [200021] = new(200021, "Left-Handed", "", 1, "", 1, 100),
    };

    /// <summary>
    /// Every record uses card 100101. day picks a day of a fixed month at UTC, and null leaves the
    /// record undated for the Recent sort.
    /// </summary>
    static Veteran Uma(string id, string name, int rating, int? day, params VeteranDeckCard[] deck) =>
        new(id, 100101, name, rating, VeteranStats.Empty, VeteranBuild.Empty, VeteranRaceRecord.Empty, deck, [], ["", ""],
            day is null ? null : new DateTimeOffset(2025, 1, day.Value, 0, 0, 0, TimeSpan.Zero));

    [Fact]
    public void SkillCandidatesComeFromTheCardTheDeckAndTheirUpgrades()
    {
        var cards = new Dictionary<int, UmaCharacterCardSummary> { [100101] = new(100101, 1001, "Special Week", "", 3) { SkillIds = [200011] } };
        // The support hints 200021 and 999, and its event skill 200011 is already given by the
        // card.
        var supports = new Dictionary<int, UmaSupportCard> { [30028] = new() { SupportId = 30028, HintSkills = [200021, 999], EventSkills = [200011] } };

        // 999 is not in Skills and 200011 comes from the card, so neither is listed again; 200012
        // enters as the upgrade of 200011.
        var found = VeteranSkillCandidates.For(Uma("a", "", 0, null, new VeteranDeckCard(30028, 4, false)), cards, supports, Skills);

        Assert.Equal([(200011, VeteranSkillSource.Uma), (200021, VeteranSkillSource.Hint), (200012, VeteranSkillSource.Upgrade)],
            found.Select(pair => (pair.Key, pair.Value)));
        // Recording 200012 into [200011, 5] removes 200011, keeps 5 in place and appends 200012.
        Assert.Equal([5, 200012], VeteranSkillEdits.Record([200011, 5], 200012, Skills)); // the ○ ring gives way to ◎
    }

    [Fact]
    public void BrowseSearchesAndSorts()
    {
        // AB12 and CD34 tie at rating 900. AB12 is dated day 1, CD34 is undated and EF56 is dated
        // day 3.
        Veteran[] umas = [Uma("AB12", "Zed", 900, 1), Uma("CD34", "Amy", 900, null), Uma("EF56", "Bea", 1500, 3)];

        // Matching ignores case and surrounding spaces, also searches the id ("ab1" in AB12), and
        // matches on an empty query.
        Assert.Equal((true, true, true, false), (VeteranBrowse.Matches(umas[0], "Zed", " zE "), VeteranBrowse.Matches(umas[0], "Zed", "ab1"),
            VeteranBrowse.Matches(umas[0], "Zed", ""), VeteranBrowse.Matches(umas[0], "Zed", "amy")));
        // Highest rating first; the 900 tie is expected as CD34 before AB12, the same order the
        // Name sort gives them.
        Assert.Equal(["EF56", "CD34", "AB12"], VeteranBrowse.Sort(umas, VeteranSort.Rating, uma => uma.Nickname).Select(uma => uma.Id));
        // Newest date first, with the undated record last.
        Assert.Equal(["EF56", "AB12", "CD34"], VeteranBrowse.Sort(umas, VeteranSort.Recent, uma => uma.Nickname).Select(uma => uma.Id));
        // Name sorts by the selector given, here the nickname, from A to Z.
        Assert.Equal(["CD34", "EF56", "AB12"], VeteranBrowse.Sort(umas, VeteranSort.Name, uma => uma.Nickname).Select(uma => uma.Id));
    }

    [Fact]
    public void GradesStepWithinTheLadder()
    {
        // Step trims and ignores case, so " c " up one gives "B". S cannot go higher. An empty
        // grade steps up to "G" but stays empty stepping down. A down four goes B, C, D, E.
        Assert.Equal(("B", "S", "G", "", "E"), (VeteranGradeLadder.Step(" c ", 1), VeteranGradeLadder.Step("S", 1),
            VeteranGradeLadder.Step("", 1), VeteranGradeLadder.Step("", -1), VeteranGradeLadder.Step("A", -4)));
        // G is the bottom rung, so it can only step up.
        Assert.Equal((false, true), (VeteranGradeLadder.CanStep("G", -1), VeteranGradeLadder.CanStep("G", 1)));
    }

    [Fact]
    public void FramingPlacesEachReadRegionWithinTheWindow()
    {
        // The window is 400 by 800 at (100, 50). The name box at (200, 250), 40 by 80, becomes
        // left 100/400 = 25%, top 200/800 = 25%, width 10% and height 10%. The second stat has no
        // box and yields no entry.
        var reading = ScreenshotReading.NotFound with
        {
            Name = new ReadValue("Special Week", 0.9, new ReadRect(200, 250, 40, 80)),
            Stats = [new ReadValue("600", 0.9, new ReadRect(100, 50, 200, 400)), new ReadValue("500", 0.9)],
            Window = new ReadRect(100, 50, 400, 800),
        };

        Assert.Equal(["left:25.00%;top:25.00%;width:10.00%;height:10.00%", "left:0.00%;top:0.00%;width:50.00%;height:50.00%"],
            ScreenshotFraming.Boxes(reading));
        // A window of zero width gives the rect back unchanged.
        Assert.Equal(new ReadRect(1, 2, 3, 4), ScreenshotFraming.Within(new ReadRect(1, 2, 3, 4), new ReadRect(0, 0, 0, 10)));
    }

    [Fact]
    public void SparkCatalogSearchesTheWhites()
    {
        UmaSpark[] catalogue =
        [
            new() { GroupId = 1, Name = "Speed", Kind = SparkKind.Stat }, new() { GroupId = 3, Name = "Right-Handed", Kind = SparkKind.Skill },
            new() { GroupId = 4, Name = "Handicap Cup", Kind = SparkKind.Race }, new() { GroupId = 5, Name = "URA", Description = "A hand up", Kind = SparkKind.Scenario },
            new() { GroupId = 6, Name = "Hanshin", Kind = SparkKind.Limited }, new() { GroupId = 2, Name = "Innocent Silence", Kind = SparkKind.Unique },
        ];

        // Stat and Unique sparks are left out, and the rest come back as Race 4, Limited 6, Skill
        // 3, Scenario 5.
        var whites = SparkCatalog.Whites(catalogue);
        Assert.Equal([4, 6, 3, 5], whites.Select(spark => spark.GroupId));
        // "hand" matches names without regard to case (Handicap, Right-Handed) and also URA's
        // description; Hanshin does not contain it.
        Assert.Equal([4, 3, 5], SparkCatalog.Search(whites, "hand", new HashSet<int>()).Select(spark => spark.GroupId));
        // Group ids in the set are excluded from the results.
        Assert.Equal([3], SparkCatalog.Search(whites, "hand", new HashSet<int> { 4, 5 }).Select(spark => spark.GroupId));
    }

    [Fact]
    public void DeckImportKeepsSixSlotsBothWays()
    {
        // One borrowed slot offering a 0/0 option and card 30028 at limit break 3.
        DeckSlotEntry[] slots = [new([new(0, 0), new(30028, 3)], true, default, null)];
        // The 0 option is skipped, and the deck is padded to six slots, with the last one unset.
        var deck = VeteranDeckImport.FromSlots(slots);
        Assert.Equal(6, deck.Count);
        Assert.Equal((new VeteranDeckCard(30028, 3, true), false), (deck[0], deck[5].IsSet));

        // Converting back keeps six entries, and unset slots get no options.
        var entries = VeteranDeckImport.ToEntries(deck);
        Assert.Equal((true, 6), (entries[0].IsBorrow, entries.Count));
        Assert.Equal([new DeckCardEntry(30028, 3)], entries[0].Options);
        Assert.Empty(entries[1].Options);
        // Matched cards carry their slot numbers 2 and 3. Card id 0 at slot 3 gives no option, and
        // its borrowed flag is expected false.
        var read = VeteranDeckImport.ToEntries([new MatchedDeckCard(2, 30029, 1, false, MatchQuality.Plausible, ""), new MatchedDeckCard(3, 0, 4, true, MatchQuality.Missing, "")]);
        Assert.Equal((1, 0, false), (read[2].Options.Count, read[3].Options.Count, read[3].IsBorrow));
    }

    [Fact]
    public void StatColumnsPairEachStatWithItsLabelAndRank()
    {
        // Columns follow Speed, Stamina, Power, Guts, Wit. 1215 ranks as UG1 by the thresholds in
        // VeteranLibraryTests, and a 0 stat reads as unset.
        var columns = VeteranStatsView.Columns(new VeteranStats(1215, 0, 700, 300, 50));
        Assert.Equal(["Speed", "Stamina", "Power", "Guts", "Wit"], columns.Select(column => column.Label));
        Assert.Equal(("card_type_spd.png", "UG1", false), (columns[0].Icon, VeteranRanks.Label(columns[0].Rank), columns[1].IsSet));
    }
}

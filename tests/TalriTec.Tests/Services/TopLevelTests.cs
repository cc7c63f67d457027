/*
 * Checks the share codecs for race plans, rosters and decks, several small lookup tables,
 * conditional unique effects, roster time text and rows, the track course catalog, and service
 * registration. Codec facts pin exact encoded strings and then decode them, so any change to the
 * encoding shows up here. Two facts read the project's sample data: one through UmaDataTestHost
 * and one through the static data files, and the last fact builds a service provider from
 * in-memory configuration.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using TalriTec.Abstractions;
using TalriTec.Data;
using TalriTec.Common.Models;
using TalriTec.Services;
using TalriTec.Services.Track;
using TalriTec.Tests.Data;

namespace TalriTec.Tests.Services;

public class TopLevelTests
{
    [Fact]
    public async Task RacePlanCodeRoundTripsAndDropsOutOfRangeEntries()
    {
        var code = RacePlanCodec.Encode("A", [(5, 10)], true, 101);
        Assert.Equal("BAFlAAAAAUEAKKA", code);
        // The name, the Trackblazer flag and the uma card id all survive a round trip.
        var plan = RacePlanCodec.Decode(code);
        Assert.Equal(("A", true, 101), (plan.Name, plan.Trackblazer, plan.UmaCardId));
        Assert.Equal([(5L, 10)], plan.Selections);

        var kept = RacePlanCodec.Decode(RacePlanCodec.Encode("B", [(9000, 1), (5, 73), (7, 72)]));
        // Race id 9000 and turn 73 are dropped, while race 7 at turn 72 is kept.
        Assert.Equal([(7L, 72)], kept.Selections);
        // An unreadable code decodes to a plan with no selections rather than throwing.
        Assert.Empty(RacePlanCodec.Decode("!!").Selections);

        // Pairs every sample race with turns 1, 2, 3 and so on, and expects the whole list back
        // unchanged.
        var sample = (await UmaDataTestHost.JsonClient().GetRacesAsync()).Select((race, i) => (race.Id, i + 1)).ToList();
        Assert.Equal(sample, RacePlanCodec.Decode(RacePlanCodec.Encode("Sample", sample)).Selections);
    }

    [Fact]
    public void RosterCodesRoundTripWithClampedValues()
    {
        var code = RosterCodec.Encode("Mine", [new RosterEntry(30028, 4), new RosterEntry(20003, 9)]);
        Assert.Equal("AQRNaW5lAgBMdQAABCNOAAAE", code);
        // A limit break of 9 is stored as 4.
        Assert.Equal([4, 4], RosterCodec.Decode(code)!.Entries.Select(entry => entry.LimitBreak));

        var umaCode = UmaRosterCodec.Encode("Abcd", [new UmaRosterEntry(100101, 0), new UmaRosterEntry(100201, 3), new UmaRosterEntry(1, 9)]);
        Assert.Equal("EQRBYmNkAwAFhwEAAWmHAQADAQAAAAU", umaCode);
        // Stars 0 and 9 are stored as 1 and 5.
        Assert.Equal([1, 3, 5], UmaRosterCodec.Decode(umaCode)!.Entries.Select(entry => entry.Stars));
        // A support-card roster code does not decode as an uma roster.
        Assert.Null(UmaRosterCodec.Decode(code));
    }

    [Fact]
    public void DeckCodeRoundTripsSlots()
    {
        var slots = new[]
        {
            new DeckSlotEntry([new DeckCardEntry(30028, 4), new DeckCardEntry(20003, 3)], false, DeckSlotFlex.None, null),
            new DeckSlotEntry([], true, DeckSlotFlex.OfType, SupportCardType.Power),
            DeckSlotEntry.Empty,
            DeckSlotEntry.FromCard(new DeckCardEntry(30001, 2)),
            DeckSlotEntry.Empty,
        };
        // The five slots cover two options, a borrowed slot reserved by type, empty slots and a
        // single card.
        var decoded = DeckCodec.Decode(DeckCodec.Encode(slots)).Slots;
        Assert.Equal(slots[0].Options, decoded[0].Options);
        Assert.Equal((true, DeckSlotFlex.OfType, SupportCardType.Power), (decoded[1].IsBorrow, decoded[1].Flex, decoded[1].FlexType));
        // Empty slots, including the last one, still come back, so slot positions are kept.
        Assert.Equal([0, 1, 0], decoded.Skip(2).Select(slot => slot.Options.Count));
        Assert.Equal(slots[3].Options, decoded[3].Options);
        // A blank code decodes to no slots.
        Assert.Empty(DeckCodec.Decode(" ").Slots);
    }

    [Fact]
    public void SmallLookupsGiveTheirDocumentedValues()
    {
        Assert.Equal(("G1", "Other"), (RaceGrades.Bucket(100), RaceGrades.Bucket(400)));
        // Pairs are rarity and limit break; limit break 9 gives the same level as 4.
        Assert.Equal([20, 35, 50, 50], new[] { (1, 0), (2, 2), (3, 4), (3, 9) }.Select(p => SupportCardLevels.MaxLevel(p.Item1, p.Item2)));
        // Unknown effect ids fall back to "Effect" followed by the id.
        Assert.Equal(("Training Effectiveness", "Effect 99"), (SupportEffectNames.Get(8), SupportEffectNames.Get(99)));
        // Grade text ignores spaces and case, and A maps to rank icon 06.
        Assert.EndsWith("utx_ico_statusrank_06.png", UmaIcons.Grade(" a "));
        Assert.EndsWith("_00.png", UmaIcons.Grade(null));
        // Rarity 9 falls back to the R frame.
        Assert.EndsWith("card_frame_r.png", UmaIcons.CardFrame(9));
        // An undefined card type gives an empty icon path.
        Assert.Equal("", UmaIcons.SupportType((SupportCardType)42));
    }

    [Fact]
    public void ConditionalUniquesDescribeSpecAndContribute()
    {
        var fans = new UmaUniqueSupportEffect { TypeId = 104, Params = [3] };
        // Type 104 at 35000 fans yields 3, with no effect type attached.
        Assert.Equal([new UniqueContribution(null, 3)], SupportUniqueEffects.Contributions(fans, 35000));
        var spec = SupportUniqueEffects.SpecFor(fans);
        // The fan slider runs from 0 to 30000 in steps of 10000, and 30000 is its best setting.
        Assert.Equal((UniqueControlKind.Slider, 0, 30000, 10000, 30000), (spec.Kind, spec.Min, spec.Max, spec.Step, spec.Optimal));

        // Params are read as pairs of effect type and amount: type 8 gets +10 and type 1 gets +5,
        // above a bond of 80.
        var bond = new UmaUniqueSupportEffect { TypeId = 101, Value = 80, Params = [8, 10, 1, 5] };
        Assert.Equal("While bond is 80+, gain +10 Training Effectiveness and +5 Friendship Bonus.", SupportUniqueEffects.Describe(bond));
        // The contribution lists both pairs even at a bond of 0.
        Assert.Equal([new UniqueContribution(8, 10), new UniqueContribution(1, 5)], SupportUniqueEffects.Contributions(bond, 0));

        // Type 108 at 60 yields 8 Training Effectiveness.
        Assert.Equal([new UniqueContribution(8, 8)], SupportUniqueEffects.Contributions(new UmaUniqueSupportEffect { TypeId = 108, Params = [0, 0, 15] }, 60));
    }

    [Fact]
    public void RosterChangedTextCountsWholeUnits()
    {
        var now = DateTimeOffset.UnixEpoch.AddYears(50);
        // Whole units are counted and partial ones dropped, so 119 minutes reads as 1 hour.
        Assert.Equal("59 minutes ago", RosterChangedText.Describe(now.AddMinutes(-59), now));
        Assert.Equal("1 hour ago", RosterChangedText.Describe(now.AddMinutes(-119), now));
        // 364 days reads as 12 months, not a year.
        Assert.Equal("12 months ago", RosterChangedText.Describe(now.AddDays(-364), now));
        // A time in the future reads as "just now".
        Assert.Equal("just now", RosterChangedText.Describe(now.AddDays(1), now));
    }

    [Fact]
    public void RosterRowsMarkOnlyTheSelectedCurrentRoster()
    {
        var rows = RosterRows.Build(new FakeRosters([new("a", "A", 3), new("b", "B", 1, IsLegacy: true)], "a"));
        // Only roster "a", the selected id, is marked selected.
        Assert.Equal([true, false], rows.Select(row => row.Selected));
        Assert.True(rows[1].IsLegacy);
    }

    [Fact]
    public void TrackCourseCatalogResolvesTheSampleDatasetsFacts()
    {
        // Resolves course 10501 from the static data files.
        var facts = new TrackCourseCatalog(new TalriTec.Data.Support.StaticDataFiles(new TalriTec.Data.Support.DataPaths())).Resolve("10501")!.Facts;
        Assert.Equal(("Nakayama", "Long", "Turf", "Right", 6, 310),
            (facts.Venue, facts.DistanceCategory, facts.SurfaceName, facts.Direction, facts.Corners, facts.FinalStraightMeters));
    }

    [Fact]
    public async Task AddUmaServicesServesImagesAndEpithets()
    {
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(
            [KeyValuePair.Create("GameData:Source", (string?)"Json"), KeyValuePair.Create("Api:BaseUrl", (string?)"http://localhost:5080/")]).Build();
        // Registers the data layer with JSON as the game data source, and then the app services,
        // in that order.
        var services = new ServiceCollection().AddLogging().AddUmaData(configuration).AddUmaServices(configuration).BuildServiceProvider();

        // The thumbnail URL is built from the configured API base address and the card id.
        Assert.Equal("http://localhost:5080/api/v1/images/support-cards/30028/thumb.webp",
            services.GetRequiredService<IImageProvider>().SupportCardThumbnailUrl(30028));
        var epithets = await services.GetRequiredService<IEpithetProvider>().GetAsync();
        // Among the sample epithets, only "Dirt G1 Winner" rewards three stats.
        Assert.Equal(["Dirt G1 Winner"], epithets.Where(epithet => epithet.Reward.StatCount == 3).Select(epithet => epithet.Name));
    }

    private sealed class FakeRosters(IReadOnlyList<RosterSummary> rosters, string? selected) : IRosterManager
    {
        /// <summary>
        /// Subscriptions are ignored because the list never changes.
        /// </summary>
        public event Action? Changed { add { } remove { } }
        public string ItemNoun => "";
        public string Name => "";
        public string? SelectedId => selected;
        public int Count => rosters.Count;
        public bool IsLoaded => true;
        public IReadOnlyList<RosterSummary> Rosters => rosters;
        public Task EnsureLoadedAsync() => Task.CompletedTask;
        public Task SelectAsync(string id) => throw new NotSupportedException();
        public Task CreateAsync(string name) => throw new NotSupportedException();
        public Task DuplicateAsync(string id, string name) => throw new NotSupportedException();
        public Task RenameAsync(string id, string name) => throw new NotSupportedException();
        public Task DeleteAsync(string id) => throw new NotSupportedException();
        public string Export(string id) => throw new NotSupportedException();
        public Task<string> ImportAsync(string code) => throw new NotSupportedException();
        public Task MigrateLegacyAsync() => throw new NotSupportedException();
    }
}

/*
 * Checks training formulas and tables, scenario bonuses, the training simulator, the simulator
 * share code and the order of compare columns. The simulator fact places a support card on a tile
 * and reads the resulting breakdown, and the other facts call the static tables directly.
 */
using TalriTec.Common.Models;
using TalriTec.Services.Training;

namespace TalriTec.Tests.Services;

public class TrainingTests
{
    [Fact]
    public void FormulaTablesAndScenarioBonuses()
    {
        // Changing only the seventh argument from 0 to 2 raises the gain from 10 to 12.
        Assert.Equal((10, 12), (TrainingMath.StatGain(10, 0, 0, 1, 0, 0, 0, false), TrainingMath.StatGain(10, 0, 0, 1, 0, 0, 2, false)));
        // URA's speed facility gives 11 speed at level 1.
        Assert.Equal(11, TrainingFacilities.Get(TrainingScenario.Ura, TrainingType.Speed).Speed.At(1));
        // A speed burst with arguments 2 and 1 gives 50 speed, 24 power and 25 skill points.
        var burst = AoharuBonuses.ExplosionBonus(TrainingType.Speed, 2, 1);
        Assert.Equal((50, 24, 25), (burst.Speed, burst.Power, burst.SkillPoints));
        // A motivating megaphone together with speed ankle weights gives 90 on speed training.
        Assert.Equal(90, MantItems.TrainingEffect(new MantTileState(MantMegaphone.Motivating, MantAnkleWeights.Speed), TrainingType.Speed));
        // Songs 2 and 13 add 2 to the first and last fields of the training gains.
        Assert.Equal(new TrainingGains(2, 0, 0, 0, 0, 2), GrandLiveSongs.Totals([2, 13]).TrainingGain);
        // Type 110 with a param of 5, in this context, yields 10 for effect type 8.
        Assert.Equal([(8, 10)], ConditionalUniqueEffectResolver.Resolve(new UmaUniqueSupportEffect { TypeId = 110, Params = [5] },
            new ConditionalUniqueEffectResolver.Context(5, 2, false)));
    }

    [Fact]
    public void SimulatorTileAddsSupportEffectsAndScenarioBonus()
    {
        var state = new TrainingSimState { Scenario = TrainingScenario.Aoharu, MoodLevel = 0 };
        // Type 8 at 100 is the ×2 factor and type 3 at 1 is the +1 speed in the expected values
        // below.
        state.Add(new UmaSupportCard
        {
            SupportId = 1, CharId = 1, Rarity = 3, Type = SupportCardType.Speed,
            Effects = [new UmaSupportEffect { TypeId = 8, Values = [100] }, new UmaSupportEffect { TypeId = 3, Values = [1] }],
        });
        state.Place(1, TrainingType.Speed);
        // A Burst spirit on the card is what makes the tile report a scenario bonus.
        state.Roster[0].Spirit = AoharuSpirit.Burst;

        var breakdown = state.BreakdownFor(TrainingType.Speed);
        // Speed: floor((12 + 1) × 2 × 1.05) = 27; power has no bonus: floor(6 × 2 × 1.05) = 12.
        Assert.Equal((27, 12), (breakdown.Training.Speed, breakdown.Training.Power));
        // The bonus equals the speed burst for arguments 1 and 0.
        Assert.Equal(AoharuBonuses.ExplosionBonus(TrainingType.Speed, 1, 0), breakdown.Bonus);
    }

    [Fact]
    public void SimCodeRoundTripsAndDefaultsOnBlank()
    {
        // The default config encodes to a fixed string.
        Assert.Equal("AQAFBAEAAAAAAA", CompareSimCodec.Encode(TrainingSimConfig.Default));
        // An empty code decodes to the default config.
        Assert.Equal(TrainingSimConfig.Default, CompareSimCodec.Decode(""));
        var config = TrainingSimConfig.Default with { Scenario = TrainingScenario.Mant, MoodLevel = -1 };
        // Changing the scenario to Mant and the mood to -1 survives a round trip.
        Assert.Equal(config, CompareSimCodec.Decode(CompareSimCodec.Encode(config)));
    }

    [Fact]
    public void CompareColumnsMoveOntoTheSlotDroppedOn()
    {
        var set = new CompareColumnSet();
        foreach (var id in new[] { 1, 2, 3 })
        {
            set.Add(new UmaSupportCard { SupportId = id });
        }

        // Each reorder reports success, and the expected orders pin where a dragged column lands.
        Assert.True(set.Reorder(0, 2));
        Assert.Equal([2, 3, 1], set.Columns.Select(column => column.Card.SupportId));
        Assert.True(set.Reorder(1, 2));
        Assert.Equal([3, 2, 1], set.Columns.Select(column => column.Card.SupportId));
    }
}

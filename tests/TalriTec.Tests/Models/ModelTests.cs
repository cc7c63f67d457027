/*
 * Checks model helpers: Veteran.Normalized repairing a partly filled veteran, the fixed spark key
 * lists, which user-state keys sync, deck slots built from unresolved cards, and limit-break
 * clamping in UmaSupportEffect.ValueAt.
 */
using TalriTec.Abstractions;
using TalriTec.Common.Models;

namespace TalriTec.Tests.Models;

public class ModelTests
{
    [Fact]
    public void NormalizedFillsDeckAndParentsAndMendsSparks()
    {
        // The veteran has nulls, a one-card deck, one parent, an undefined origin 99, a zero-star
        // blue spark, a null pink spark, and whites with a repeated id 5 and an id 0. Normalized
        // therefore has every kind of gap to mend.
        var veteran = new Veteran("v1", 101, null!, 0, null!, null!, null!, [new VeteranDeckCard(30028, 4, false)],
            null!, ["p1"], null, (VeteranOrigin)99)
        {
            Sparks = new LegacySparks(new LegacySpark("Speed", 0), null!)
            {
                Whites = [new LegacyWhiteSpark(5, 1), new LegacyWhiteSpark(5, 2), new LegacyWhiteSpark(0, 3)]
            }
        };

        var normal = veteran.Normalized();

        // The deck is padded to DeckSlots with unset cards, and ParentIds is padded with an empty
        // string to two entries.
        Assert.Equal(Veteran.DeckSlots, normal.Deck.Count);
        Assert.Equal(30028, normal.Deck[0].SupportId);
        Assert.False(normal.Deck[5].IsSet);
        Assert.Equal(["p1", ""], normal.ParentIds);
        Assert.Equal("", normal.Nickname);
        Assert.Equal(VeteranStats.Empty, normal.Stats);
        // The blue spark is raised from 0 to 1 star. The whites keep the first entry for id 5 and
        // drop id 0. Origin 99 becomes Career.
        Assert.Equal(1, normal.Sparks.Blue.Stars);
        Assert.Equal(LegacySpark.Empty, normal.Sparks.Pink);
        Assert.Equal([new LegacyWhiteSpark(5, 1)], normal.Sparks.Whites);
        Assert.Equal(VeteranOrigin.Career, normal.Origin);
        Assert.False(normal.IsIncomplete);

        // A full deck holding a gap is filled too, so nothing reads a missing card.
        var gapped = (veteran with { Deck = [null!, .. Enumerable.Repeat(new VeteranDeckCard(0, 0, false), 5)] }).Normalized();
        // A six-card deck with a null first slot is padded too, and it reports IsIncomplete.
        Assert.True(gapped.IsIncomplete);
    }

    [Fact]
    public void SparkKeysFollowTheBuildsAptitudes()
    {
        Assert.Equal(["Speed", "Stamina", "Power", "Guts", "Wisdom"], LegacySparks.BlueKeys);
        Assert.Equal(["Turf", "Dirt", "Sprint", "Mile", "Medium", "Long", "Front", "Pace", "Late", "End"], LegacySparks.PinkKeys);
        Assert.False(LegacySparks.Empty.IsSet);
    }

    [Fact]
    public void OnlyTheListedKeysSync()
    {
        // Only a listed key such as Veterans syncs; CurrentDeck and an unknown key do not.
        Assert.True(UserStateKeys.IsSynced(UserStateKeys.Veterans));
        Assert.False(UserStateKeys.IsSynced(UserStateKeys.CurrentDeck));
        Assert.False(UserStateKeys.IsSynced("UMA.DECKS"));
    }

    [Fact]
    public void DeckSlotFromAnUnresolvedCardIsEmpty()
    {
        // A card id of 0 returns the shared Empty instance; Assert.Same checks identity, not
        // equality.
        Assert.Same(DeckSlotEntry.Empty, DeckSlotEntry.FromCard(new DeckCardEntry(0, 2)));
        Assert.Single(DeckSlotEntry.FromCard(new DeckCardEntry(30028, 2)).Options);
    }

    [Fact]
    public void SupportEffectValueClampsTheLimitBreak()
    {
        var effect = new UmaSupportEffect { Values = [1, 2, 3, 4, 5] };
        // A limit break of -1 clamps to the first value and 9 clamps to the last. An effect with
        // no values gives 0.
        Assert.Equal(1, effect.ValueAt(-1));
        Assert.Equal(5, effect.ValueAt(9));
        Assert.Equal(0, new UmaSupportEffect().ValueAt(0));
    }
}

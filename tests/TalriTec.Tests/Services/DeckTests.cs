/*
 * Checks the deck slot editor, the effect aggregator, drop-zone choice, the skill pool, share text
 * and the limit-break filter. Facts place cards through DeckSlotEditor and then read its Slots or
 * entries back through the other helpers, so the editor is the common source of deck state. Cards
 * come from one helper with a variable training-effectiveness value and fixed other fields.
 */
using TalriTec.Abstractions;
using TalriTec.Common.Models;
using TalriTec.Services;
using TalriTec.Services.Deck;

namespace TalriTec.Tests.Services;

public class DeckTests
{
    /// <summary>
    /// Every card has type-8 Training Effectiveness at the given value, a type-15 effect fixed at
    /// 5, hint skills 7 and 8 and event skill 9.
    /// </summary>
    private static UmaSupportCard Card(int id, int charId, SupportCardType type = SupportCardType.Speed, int value = 10) => new()
    {
        SupportId = id, CharId = charId, CharName = $"C{charId}", Type = type,
        Effects = [new UmaSupportEffect { TypeId = 8, Name = "Training Effectiveness", Values = [value] }, new UmaSupportEffect { TypeId = 15, Values = [5] }],
        HintSkills = [7, 8], EventSkills = [9],
    };

    [Fact]
    public void AggregateGivesSplitRangesAndGlobals()
    {
        var editor = new DeckSlotEditor();
        editor.PlaceCard(0, Card(1, 1, value: 10), 4);
        // Adding card 2 as an option on slot 0 turns that slot into a split between the two cards.
        editor.PlaceOnSlot(0, Card(2, 2, value: 15), 4, asOption: true);
        var breakdown = DeckAggregator.Aggregate(editor.Slots, new Dictionary<int, int>());

        var total = Assert.Single(Assert.Single(breakdown.PerType).Totals);
        // The split slot yields a range from the weaker card's 10 to the stronger card's 15, and
        // the total is marked as coming from a split.
        Assert.Equal((10, 15, true), (total.Min, total.Max, total.FromSplit));
        // Type 15 is reported among the global effects, once, even though both cards carry it.
        Assert.Equal(15, Assert.Single(breakdown.Global).TypeId);

        // An option without the effect leaves the slot's least at zero.
        var lone = new DeckSlotEditor();
        lone.PlaceCard(0, Card(3, 3, value: 10), 4);
        lone.PlaceOnSlot(0, Card(4, 4, value: 0), 4, asOption: true);
        total = Assert.Single(Assert.Single(DeckAggregator.Aggregate(lone.Slots, new Dictionary<int, int>()).PerType).Totals);
        Assert.Equal((0, 10), (total.Min, total.Max));
    }

    [Fact]
    public void SlotEditorRefusesDuplicatesAndFullDecks()
    {
        var editor = new DeckSlotEditor();
        Assert.Equal(DeckPlacementResult.Placed, editor.AddCard(Card(1, 1), 4));
        // A second card with the same support id is refused even though it uses another character.
        Assert.Equal(DeckPlacementResult.AlreadyInDeck, editor.AddCard(Card(1, 9), 4));
        // A different card for a character already in the deck is refused.
        Assert.Equal(DeckPlacementResult.UmaUsedElsewhere, editor.AddCard(Card(2, 1), 4));
        // Reserving slot 5 for Wit leaves it closed to the Speed cards added next.
        editor.SetFlex(new DeckSlotFlexChange(5, DeckSlotFlex.OfType, SupportCardType.Wit));
        for (var id = 3; id <= 7; id++) editor.AddCard(Card(id, id), 4);
        // With slots 0 to 4 filled and slot 5 reserved, card 8 is refused as reserved rather than
        // full.
        Assert.Equal(DeckPlacementResult.SlotsReserved, editor.AddCard(Card(8, 8), 4));
        editor.SetFlex(new DeckSlotFlexChange(5, DeckSlotFlex.None, null));
        editor.AddCard(Card(8, 8), 4);
        // Once the reservation is cleared, card 8 fills the sixth slot and any further card is
        // refused as full.
        Assert.Equal(DeckPlacementResult.DeckFull, editor.AddCard(Card(9, 9), 4));

        editor.ToggleBorrow(0);
        // Toggling borrow on slot 0 leaves the other slots unchanged.
        Assert.Equal([true, false], new[] { editor.Slots[0].IsBorrow, editor.Slots[5].IsBorrow });
        var reloaded = new DeckSlotEditor();
        // Rebuilding from the current entries, with a lookup from id to card, restores the same
        // set of support ids.
        reloaded.ApplyEntries(editor.CurrentEntries(), id => Card(id, id));
        Assert.Equal(editor.SelectedSupportIds.Order(), reloaded.SelectedSupportIds.Order());
    }

    [Fact]
    public void DropZonesDependOnOriginAndSplit()
    {
        var empty = new DeckSlotState();
        // A card dragged from the picker onto an empty slot can only fill it.
        Assert.Equal([DeckDropZoneKind.Fill], DeckSlotDropZones.For(DeckDragOrigin.Picker, false, empty).Select(zone => zone.Kind));
        var filled = new DeckSlotState();
        filled.Options.Add(Card(1, 1));
        // With splitting disallowed, a card moved from another slot onto a filled slot can only
        // swap.
        Assert.Equal([DeckDropZoneKind.Swap], DeckSlotDropZones.For(DeckDragOrigin.Slot, false, filled, allowSplit: false).Select(zone => zone.Kind));
    }

    [Fact]
    public void SkillPoolShareTextAndFilterLimitBreak()
    {
        var pool = DeckSkillPool.From([Card(1, 1), Card(2, 2)]);
        // Both cards hint skills 7 and 8, and each skill appears once.
        Assert.Equal([7, 8], pool.HintSkills.Select(grant => grant.SkillId));
        // The shared event skill lists both cards as its sources.
        Assert.Equal(2, pool.EventSkills[0].Cards.Count);

        // An empty deck name falls back to the default title.
        Assert.Equal("Deck Builder", DeckShareSummary.Title(""));
        // The count uses the singular noun for one card and is followed by the card names.
        Assert.Equal("1 support card: C1", DeckShareSummary.Description([Card(1, 1)]));

        var support = new UmaSupportCardSummary(1, 1, "", "", 3, SupportCardType.Speed)
        {
            Effects = [new UmaSupportEffectSummary(8, "", 10) { ValuesByLimitBreak = [5, 6, 7, 8, 10] }],
        };
        // Values by limit break are 5, 6, 7, 8 and 10, so reaching at least 8 first happens at
        // limit break 3.
        Assert.Equal(3, SupportFilter.RequiredLimitBreak(support, new StatConstraint { TypeId = 8, MinValue = 8, AnyNonZero = false }));
        // With AnyNonZero left at its default, the answer is 0, the first limit break with a
        // non-zero value.
        Assert.Equal(0, SupportFilter.RequiredLimitBreak(support, new StatConstraint { TypeId = 8, MinValue = 8 }));
    }
}

using TalriTec.Abstractions;
using TalriTec.Common.Models;

namespace TalriTec.Services.Veterans;

/// <summary>
/// Carries a veteran's ordered picks into the deck form, and back out of it, without needing to know which of the
/// two shapes it is holding.
/// </summary>
/// <remarks>
/// Deck slots are read as "use this support at least this limit-broken", with nothing stronger available. Each
/// slot carries at most one pick, and an empty one where nothing was known, so a deck always comes back with all
/// six of its slots.
/// </remarks>
public static class VeteranDeckImport
{
    /// <summary>The six slots a deck has, in order, filling any the veteran left out with an empty one.</summary>
    public static IReadOnlyList<VeteranDeckCard> FromSlots(IReadOnlyList<DeckSlotEntry>? slots)
    {
        // The loop always runs six times whatever the input holds: a null list, a short list or
        // extra entries past the sixth all still give exactly six cards.
        var cards = new List<VeteranDeckCard>(Veteran.DeckSlots);
        for (var slot = 0; slot < Veteran.DeckSlots; slot++)
        {
            var entry = slots is not null && slot < slots.Count ? slots[slot] : null;
            // A SupportId of zero or less counts as no pick, so the first option with a positive
            // id wins; a slot with no such option becomes the empty card (0, 0, false).
            var card = entry?.Options.FirstOrDefault(option => option.SupportId > 0);
            cards.Add(card is null
                ? new VeteranDeckCard(0, 0, false)
                : new VeteranDeckCard(card.SupportId, card.LimitBreak, entry!.IsBorrow));
        }

        return cards;
    }

    /// <summary>
    /// A veteran's deck as the form's deck slots, with the matcher's pick filling the slot it was read into.
    /// </summary>
    /// <remarks>
    /// Only resolved cards are carried; a slot the matcher could not resolve comes back empty, and a borrowed
    /// friend slot comes back as one, the way it leaves the form.
    /// </remarks>
    public static IReadOnlyList<DeckSlotEntry> ToEntries(IReadOnlyList<MatchedDeckCard> deck)
    {
        // Only resolved cards are kept. ToDictionary throws if two resolved cards share a Slot,
        // and any slot outside 0 to 5 is never looked up, so it is dropped.
        var bySlot = deck.Where(card => card.Resolved).ToDictionary(card => card.Slot, card => card);
        var entries = new List<DeckSlotEntry>(Veteran.DeckSlots);
        for (var slot = 0; slot < Veteran.DeckSlots; slot++)
        {
            // A missing slot yields an entry with no options and Borrowed false.
            var card = bySlot.GetValueOrDefault(slot);
            entries.Add(new DeckSlotEntry(
                    card is null ? [] : [new DeckCardEntry(card.SupportId, card.LimitBreak)],
                    card?.Borrowed ?? false, DeckSlotFlex.None, null));
        }

        return entries;
    }

    /// <summary>Six slots back out, one pick each: empty where the veteran's deck had no card.</summary>
    public static IReadOnlyList<DeckSlotEntry> ToEntries(IReadOnlyList<VeteranDeckCard> deck)
    {
        var entries = new List<DeckSlotEntry>(Veteran.DeckSlots);
        for (var slot = 0; slot < Veteran.DeckSlots; slot++)
        {
            // Unlike FromSlots, a card that is present but not IsSet still keeps its Borrowed
            // flag, so an empty borrowed slot stays marked as borrowed.
            var card = deck is not null && slot < deck.Count ? deck[slot] : null;
            entries.Add(new DeckSlotEntry(
                card is not null && card.IsSet ? [new DeckCardEntry(card.SupportId, card.LimitBreak)] : [],
                card?.Borrowed ?? false, DeckSlotFlex.None, null));
        }

        return entries;
    }
}

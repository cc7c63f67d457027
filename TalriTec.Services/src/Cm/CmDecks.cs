using TalriTec.Abstractions;
using TalriTec.Common.Models;

namespace TalriTec.Services.Cm;

/// <summary>Deck building helpers shared by the CM read and edit flows.</summary>
public static class CmDecks
{
    /// <summary>
    /// This caps both the icons InheritIcons returns and the base that SlotsLeft subtracts from.
    /// </summary>
    public const int MaxFactorSlots = 6;
    public const int MaxDeckCards = 6;

    /// <summary>Stat icons a factor sheet represents, max six, sheet stat order.</summary>
    public static List<string> InheritIcons(IEnumerable<CmDeckInherit> inherit) =>
        (inherit ?? Array.Empty<CmDeckInherit>())
            .Where(entry => entry.Count > 0 && CmFormatters.StatIndex(entry.Stat) >= 0)
            .OrderBy(entry => CmFormatters.StatIndex(entry.Stat))
            .SelectMany(entry => Enumerable.Repeat(CmFormatters.StatKeys[CmFormatters.StatIndex(entry.Stat)], entry.Count))
            .Take(MaxFactorSlots)
            .ToList();

    /// <summary>Factor slots still free after the other sheets' counts, never below zero.</summary>
    public static int SlotsLeft(IEnumerable<int> otherCounts) =>
        Math.Max(0, MaxFactorSlots - otherCounts.Sum());

    /// <summary>Support card slots from EnhancementSupport, options order preserved.</summary>
    public static List<DeckSlotEntry> ToSlotEntries(IReadOnlyList<CmDeckSlot>? slots, IEnumerable<CmDeckCard> cards) =>
        slots is null
            ? cards.Select(card => DeckSlotEntry.FromCard(new DeckCardEntry(card.SupportId, card.LimitBreak))).ToList()
            : slots.Select(slot => new DeckSlotEntry(
                slot.Options.Select(option => new DeckCardEntry(option.SupportId, option.LimitBreak)).ToList(),
                slot.IsBorrow,
                ParseFlexType(slot.FlexType) is null ? DeckSlotFlex.None : DeckSlotFlex.OfType,
                ParseFlexType(slot.FlexType))).ToList();

    /// <summary>Flattens an editor draft into slot entries.</summary>
    public static List<DeckSlotEntry> ToSlotEntries(CmDeckDraft deck) =>
        ToSlotEntries(
            deck.Slots?.Select(slot => new CmDeckSlot(
                slot.Options.Select(option => new CmDeckCard(option.SupportId, option.LimitBreak)).ToList(),
                slot.IsBorrow,
                slot.FlexType)).ToList(),
            deck.Cards.Select(card => new CmDeckCard(card.SupportId, card.LimitBreak)));

    /// <summary>Writes slot entries back into an editor draft.</summary>
    public static void WriteSlots(CmDeckDraft deck, IReadOnlyList<DeckSlotEntry> entries)
    {
        // Options with SupportId 0 are dropped. FlexType is stored as the lowercase enum name and
        // only for Typed slots. ParseFlexType ignores case, so the lowercase name reads back to
        // the same type.
        deck.Slots = entries.Select(entry => new CmDeckSlotDraft
        {
            Options = entry.Options
                .Where(option => option.SupportId != 0)
                .Select(option => new CmDeckCardDraft { SupportId = option.SupportId, LimitBreak = option.LimitBreak })
                .ToList(),
            IsBorrow = entry.IsBorrow,
            FlexType = entry.Flex == DeckSlotFlex.OfType ? entry.FlexType?.ToString().ToLowerInvariant() : null,
        }).ToList();
        // Cards mirrors only the first option of each slot, so option slots count once. Slots left
        // with no options (flex or borrow placeholders) add no card here.
        deck.Cards = deck.Slots.SelectMany(slot => slot.Options.Take(1))
            .Select(option => new CmDeckCardDraft { SupportId = option.SupportId, LimitBreak = option.LimitBreak }).ToList();
    }

    /// <summary>Append a card as a new named slot; the planner has no support count cap.</summary>
    public static void AddCard(CmDeckDraft deck, int supportId, int limitBreak = 4)
    {
        // This goes through slot entries so that option lists, borrow and flex survive. WriteSlots
        // then rebuilds both Slots and Cards from the new list.
        var entries = ToSlotEntries(deck);
        entries.Add(DeckSlotEntry.FromCard(new DeckCardEntry(supportId, limitBreak)));
        WriteSlots(deck, entries);
    }

    /// <summary>Remove a support card wherever it appears; empty slots drop.</summary>
    public static void RemoveCard(CmDeckDraft deck, int supportId)
    {
        // A slot stays if it still holds a card or is flex or borrow. A borrow slot whose only
        // card was removed therefore remains as an empty placeholder rather than vanishing.
        var entries = ToSlotEntries(deck)
            .Select(entry => entry with { Options = entry.Options.Where(option => option.SupportId != supportId).ToList() })
            .Where(entry => entry.Options.Count > 0 || entry.Flex != DeckSlotFlex.None || entry.IsBorrow)
            .ToList();
        WriteSlots(deck, entries);
    }

    /// <summary>Every card id in the draft, named slots included.</summary>
    public static List<int> AllSupportIds(CmDeckDraft deck) =>
        ToSlotEntries(deck).SelectMany(entry => entry.Options).Select(option => option.SupportId)
            .Where(supportId => supportId != 0)
            .ToList();

    /// <summary>How many cards are in the draft.</summary>
    public static int CardCount(CmDeckDraft deck) => ToSlotEntries(deck).Count(entry => entry.Options.Any(option => option.SupportId != 0));

    /// <summary>
    /// A null or unrecognised name yields null, which ToSlotEntries treats as DeckSlotFlex.None.
    /// Enum.TryParse also accepts numeric text, so "2" parses to the enum member with value 2.
    /// </summary>
    private static SupportCardType? ParseFlexType(string? flexType) =>
        Enum.TryParse<SupportCardType>(flexType, ignoreCase: true, out var type) ? type : null;

    /// <summary>The COPY paste line, card lb pairs then factor lb stat pairs.</summary>
    public static string ToCode(IReadOnlyList<DeckSlotEntry> entries) => DeckCodec.Encode(entries);

    /// <summary>Code line for a plain loose card list.</summary>
    public static string ToCode(IEnumerable<CmDeckCard> cards) =>
        DeckCodec.Encode(cards.Select(card => DeckSlotEntry.FromCard(new DeckCardEntry(card.SupportId, card.LimitBreak))));

    /// <summary>Slot entries decoded from a paste line.</summary>
    public static List<DeckSlotEntry> EntriesFromCode(string code) => DeckCodec.Decode(code).Slots.ToList();

    /// <summary>Loose lead card list decoded from a paste line.</summary>
    public static List<CmDeckCard> FromCode(string code) => FromSlots(DeckCodec.Decode(code).Slots);

    /// <summary>First card of each named slot, as a loose lead card list.</summary>
    public static List<CmDeckCard> FromSlots(IEnumerable<DeckSlotEntry> slots) =>
        slots.SelectMany(slot => slot.Options.Take(1))
            .Where(option => option.SupportId != 0)
            .Select(option => new CmDeckCard(option.SupportId, option.LimitBreak))
            .ToList();

    /// <summary>
    /// This fixes the order in which Composition lists types.
    /// </summary>
    private static readonly IReadOnlyList<SupportCardType> TypeOrder =
    [
        SupportCardType.Speed, SupportCardType.Stamina, SupportCardType.Power,
        SupportCardType.Guts, SupportCardType.Wit, SupportCardType.Friend, SupportCardType.Group,
    ];

    /// <summary>Each occupied slot's card type, full-slot order, borrow included.</summary>
    public static List<SupportCardType> SlotTypes(IEnumerable<DeckSlotEntry> entries, IReadOnlyDictionary<int, UmaSupportCardSummary> supports)
    {
        var types = new List<SupportCardType>();
        foreach (var entry in entries)
        {
            // The first nonzero option decides the slot's type. If that id is missing from
            // supports, the slot adds no type and does not fall back to its flex type.
            var card = entry.Options.FirstOrDefault(option => option.SupportId != 0);
            if (card is not null)
            {
                if (supports.TryGetValue(card.SupportId, out var summary)) types.Add(summary.Type);
            }
            else if (entry.Flex == DeckSlotFlex.OfType && entry.FlexType is { } flexType) types.Add(flexType);
        }
        return types;
    }

    /// <summary>Deck type composition line, for example "3 Speed / 2 Power".</summary>
    public static string Composition(IEnumerable<SupportCardType> slotTypes)
    {
        var counts = slotTypes.GroupBy(type => type).ToDictionary(group => group.Key, group => group.Count());
        // Output follows TypeOrder, not input order, and types absent from TypeOrder are omitted.
        // For example Power, Speed, Speed gives "2 Speed / 1 Power". Empty input gives an empty
        // string.
        return string.Join(" / ", TypeOrder.Where(counts.ContainsKey).Select(type => $"{counts[type]} {type}"));
    }

    /// <summary>Stable sort by trainer style, CM page categories; unclassified last.</summary>
    public static IReadOnlyList<TDeck> InStyleOrder<TDeck>(IEnumerable<TDeck> decks, Func<TDeck, string> style)
    {
        // OrderBy is stable, so decks of equal rank keep their input order.
        return decks.OrderBy(deck => StyleRank(style(deck))).ToList();
    }

    private static int StyleRank(string style)
    {
        for (var index = 0; index < CmFormatters.Styles.Count; index++)
            if (string.Equals(CmFormatters.Styles[index].Code, style, StringComparison.OrdinalIgnoreCase)) return index;
        // A rank one past the last index places every unmatched style, including an empty one,
        // after all known styles.
        return CmFormatters.Styles.Count; // unclassified last
    }
}

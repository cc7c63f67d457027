using TalriTec.Common.Models;

namespace TalriTec.Abstractions;

/// <summary>
/// One slot of a deck. <c>Options</c>: candidate cards;
/// <c>IsBorrow</c>: slot comes from the borrow party instead of
/// support cards; <c>Flex</c>: shared <see cref="DeckSlotFlex"/> label;
/// <c>FlexType</c>: specific <see cref="SupportCardType"/> for the slot.
/// <see cref="Empty"/> has no options; <see cref="FromCard"/> is shorthand for a
/// single known card.
/// </summary>
/// <param name="Options">Candidate cards.</param>
/// <param name="IsBorrow">Slot comes from the borrow party instead of support cards.</param>
/// <param name="Flex">Shared <see cref="DeckSlotFlex"/> label.</param>
/// <param name="FlexType">Specific <see cref="SupportCardType"/> for the slot.</param>
public record DeckSlotEntry(
    IReadOnlyList<DeckCardEntry> Options,
    bool IsBorrow,
    DeckSlotFlex Flex,
    SupportCardType? FlexType)
{
    /// <summary>Slot with no options and no flex.</summary>
    public static readonly DeckSlotEntry Empty = new(Array.Empty<DeckCardEntry>(), false, DeckSlotFlex.None, null);

    /// <summary>Creates a non-borrow, non-flex slot from a single known card; returns <see cref="Empty"/> for an unresolved (<c>SupportId == 0</c>) card.</summary>
    public static DeckSlotEntry FromCard(DeckCardEntry card) =>
        card.SupportId != 0 ? new DeckSlotEntry([card], false, DeckSlotFlex.None, null) : Empty;
}

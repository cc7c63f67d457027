using TalriTec.Abstractions;
using TalriTec.Common.Models;

namespace TalriTec.Services.Deck;

/// <summary>
/// One editable deck slot: its option cards, borrow mark and flex setting. The mutable
/// counterpart of <see cref="DeckSlotEntry"/>.
/// </summary>
public sealed class DeckSlotState
{
    /// <summary>How many option cards one slot can hold.</summary>
    public const int MaxOptions = 2;

    public List<UmaSupportCard> Options { get; } = [];
    public bool IsBorrow { get; set; }
    public DeckSlotFlex Flex { get; set; }
    public SupportCardType? FlexType { get; set; }

    public bool IsEmpty => Options.Count == 0;
    public bool IsFull => Options.Count >= MaxOptions;
    /// <summary>A slot holding more than one option card.</summary>
    public bool IsSplit => Options.Count > 1;
    /// <summary>The first option, which stands for the slot; null when empty.</summary>
    public UmaSupportCard? Primary => Options.FirstOrDefault();
}

/*
 * Edits a fixed array of deck slots, each holding an ordered list of card options, through
 * placement, removal, reorder, flex and borrow operations. Most mutating methods end with
 * RebuildDerived, which recomputes FilledCards, SelectedSupportIds and UsedCharIds from the slots;
 * AddCard reads UsedCharIds, so those sets must be current. A limit-break map keyed by support id
 * travels beside the options: AddOption sets an entry, while ClearSlot and RemoveCard drop them.
 * ApplyEntries loads a saved list into the slots and CurrentEntries writes them back, trimming
 * trailing slots that still look fresh.
 */
using TalriTec.Abstractions;
using TalriTec.Common.Models;

namespace TalriTec.Services.Deck;

/// <summary>
/// UI-free placement and reorder rules for deck slots.
/// </summary>
public sealed class DeckSlotEditor
{
    private readonly DeckSlotState[] slots;
    /// <summary>
    /// Set to the last index, so with the default capacity of 6 it is 5; fresh slots and the write
    /// trimming both compare against it.
    /// </summary>
    private readonly int defaultBorrowSlot;
    /// <summary>
    /// Keyed by support id rather than slot, so SwapSlots and MoveOneOption can move cards without
    /// touching it.
    /// </summary>
    private readonly Dictionary<int, int> limitBreaks = new();

    public DeckSlotEditor(int capacity = 6)
    {
        Capacity = capacity;
        defaultBorrowSlot = capacity - 1;
        slots = new DeckSlotState[capacity];
        // Fills every array element, so no slot is ever null afterwards.
        Reset();
    }

    public int Capacity { get; }
    public IReadOnlyList<DeckSlotState> Slots => slots;
    public IReadOnlyDictionary<int, int> LimitBreaks => limitBreaks;
    public IReadOnlyList<UmaSupportCard> FilledCards { get; private set; } = [];
    public IReadOnlySet<int> SelectedSupportIds { get; private set; } = new HashSet<int>();
    public IReadOnlySet<int> UsedCharIds { get; private set; } = new HashSet<int>();

    public void Reset()
    {
        for (var i = 0; i < Capacity; i++)
        {
            slots[i] = new DeckSlotState { IsBorrow = i == defaultBorrowSlot };
        }
        limitBreaks.Clear();
        RebuildDerived();
    }

    /// <summary>
    /// Applies a saved deck's write order: entry <c>n</c> becomes slot <c>n</c>. Options equal
    /// to <c>0</c>, already seated, not resolvable through <paramref name="resolve"/>, whose uma
    /// is used in another slot, or beyond a full slot are skipped; limit breaks are clamped.
    /// </summary>
    public void ApplyEntries(
        IReadOnlyList<DeckSlotEntry> entries,
        Func<int, UmaSupportCard?> resolve)
    {
        // Entries past Capacity are ignored, and slots are not cleared first, so options are added
        // on top of whatever the slots already hold.
        for (var i = 0; i < entries.Count && i < Capacity; i++)
        {
            var entry = entries[i];
            var slot = slots[i];
            // Flags are copied before any option is added; AddOption then clears Flex, so an entry
            // that carries both flex and cards ends with Flex None.
            slot.IsBorrow = entry.IsBorrow;
            slot.Flex = entry.Flex;
            slot.FlexType = entry.FlexType;
            foreach (var option in entry.Options)
            {
                // IsInDeck also sees options added earlier in this loop, so a support id repeated
                // within one entry is kept only once.
                if (option.SupportId == 0 || slot.IsFull || IsInDeck(option.SupportId))
                {
                    continue;
                }
                var card = resolve(option.SupportId);
                // The slot being filled is excluded, so two cards of the same uma may still share
                // one slot as options.
                if (card == null || IsUmaUsedOutside(slot, card.CharId))
                {
                    continue;
                }
                AddOption(slot, card, Math.Clamp(option.LimitBreak, 0, SupportFilter.MaxLimitBreak));
            }
        }
        // Entries can mark several slots as borrow; only the first of them keeps the flag.
        EnsureAtMostOneBorrowSlot();
        RebuildDerived();
    }

    /// <summary>
    /// The slots in write order, up to the last one that differs from a fresh slot.
    /// </summary>
    public List<DeckSlotEntry> CurrentEntries()
    {
        // Stays -1 when every slot is default, giving an empty list. Example: only slot 1 filled
        // and the borrow still at 5 gives last = 1, so empty slot 0 is written too.
        var last = -1;
        for (var i = 0; i < Capacity; i++)
        {
            if (IsWorthWriting(i))
            {
                last = i;
            }
        }
        var entries = new List<DeckSlotEntry>(last + 1);
        for (var i = 0; i <= last; i++)
        {
            var slot = slots[i];
            var options = slot.Options
                .Select(card => new DeckCardEntry(card.SupportId, limitBreaks.GetValueOrDefault(card.SupportId, SupportFilter.MaxLimitBreak)))
                .ToList();
            entries.Add(new DeckSlotEntry(options, slot.IsBorrow, slot.Flex, slot.FlexType));
        }
        return entries;
    }

    private bool IsWorthWriting(int index) =>
        !slots[index].IsEmpty ||
        slots[index].Flex != DeckSlotFlex.None ||
        slots[index].IsBorrow != (index == defaultBorrowSlot);

    public bool IsInDeck(int supportId) =>
        Slots.Any(slot => slot.Options.Any(option => option.SupportId == supportId));

    public bool IsUmaUsedOutside(DeckSlotState slot, int charId) =>
        Slots.Any(other => !ReferenceEquals(other, slot) &&
                            other.Options.Any(option => option.CharId == charId));

    /// <summary>The first slot a new drop should fill; -1 when none is open.</summary>
    public int FirstOpenSlot() => Array.FindIndex(
        slots, slot => slot.IsEmpty && slot.Flex == DeckSlotFlex.None);

    public DeckPlacementResult AddCard(UmaSupportCard card, int limitBreak)
    {
        if (IsInDeck(card.SupportId))
        {
            return DeckPlacementResult.AlreadyInDeck;
        }
        // Uses the derived set, so a matching uma in any slot, including the one that would be
        // chosen, blocks the add.
        if (UsedCharIds.Contains(card.CharId))
        {
            return DeckPlacementResult.UmaUsedElsewhere;
        }
        var slot = FirstOpenSlot();
        if (slot < 0)
        {
            // Empty slots that all carry a flex reservation give SlotsReserved instead of
            // DeckFull.
            return Slots.Any(candidate => candidate.IsEmpty) ? DeckPlacementResult.SlotsReserved : DeckPlacementResult.DeckFull;
        }
        PlaceCard(slot, card, limitBreak);
        return DeckPlacementResult.Placed;
    }

    /// <summary>
    /// Places a card on a specific slot. <paramref name="asOption"/> keeps the slot's existing
    /// cards (Add, when the slot is not full); otherwise the slot restarts as a single card
    /// (Replace).
    /// </summary>
    public DeckPlacementResult PlaceOnSlot(
        int slotIndex, UmaSupportCard card, int limitBreak, bool asOption)
    {
        if (slotIndex < 0 || slotIndex >= Capacity)
        {
            return DeckPlacementResult.NoSuchSlot;
        }
        var slot = slots[slotIndex];
        // Checked before the slot is cleared, so replacing a card with itself is refused as
        // AlreadyInDeck.
        if (IsInDeck(card.SupportId))
        {
            return DeckPlacementResult.AlreadyInDeck;
        }
        // A card of the same uma already in this slot does not block; on Replace it is cleared
        // below anyway.
        if (IsUmaUsedOutside(slot, card.CharId))
        {
            return DeckPlacementResult.UmaUsedElsewhere;
        }
        if (asOption)
        {
            if (slot.IsFull)
            {
                return DeckPlacementResult.SlotFull;
            }
        }
        else
        {
            // Also drops the cleared cards' limit breaks; the slot's flex is left as is and
            // AddOption clears it.
            ClearSlot(slotIndex);
        }
        AddOption(slot, card, limitBreak);
        RebuildDerived();
        return DeckPlacementResult.Placed;
    }

    /// <summary>
    /// Does no bounds, duplicate or uma checks; AddCard runs them before calling.
    /// </summary>
    public void PlaceCard(int slotIndex, UmaSupportCard card, int limitBreak)
    {
        ClearSlot(slotIndex);
        AddOption(slots[slotIndex], card, limitBreak);
        RebuildDerived();
    }

    public void RemoveCard(UmaSupportCard card)
    {
        var slot = Array.Find(slots, candidate =>
            candidate.Options.Any(option => option.SupportId == card.SupportId));
        if (slot == null)
        {
            return;
        }
        slot.Options.RemoveAll(option => option.SupportId == card.SupportId);
        limitBreaks.Remove(card.SupportId);
        RebuildDerived();
    }

    public void ClearSlot(int slotIndex)
    {
        // Does not call RebuildDerived; its callers here rebuild after adding the new card.
        var slot = slots[slotIndex];
        foreach (var option in slot.Options)
        {
            limitBreaks.Remove(option.SupportId);
        }
        slot.Options.Clear();
    }

    public void SetLimitBreak(int supportId, int level)
    {
        // Stores a value even for a support id not in any slot; derived sets are not rebuilt
        // because they do not depend on limit breaks.
        limitBreaks[supportId] =
            Math.Clamp(level, 0, SupportFilter.MaxLimitBreak);
    }

    public void SetFlex(DeckSlotFlexChange change)
    {
        if (change.SlotIndex < 0 || change.SlotIndex >= Capacity)
        {
            return;
        }
        var slot = slots[change.SlotIndex];
        slot.Flex = change.Flex;
        // FlexType is kept only for OfType and cleared for every other flex.
        slot.FlexType = change.Flex == DeckSlotFlex.OfType ? change.FlexType : null;
        RebuildDerived();
    }

    public void ToggleBorrow(int slotIndex)
    {
        if (slotIndex < 0 || slotIndex >= Capacity)
        {
            return;
        }
        var wasSet = slots[slotIndex].IsBorrow;
        // At most one slot is the borrow: turning one on clears every other.
        foreach (var slot in slots)
        {
            slot.IsBorrow = false;
        }
        // Toggling the slot that was already the borrow leaves no borrow slot at all.
        slots[slotIndex].IsBorrow = !wasSet;
    }

    public void Reorder(
        int sourceIndex, int targetIndex, int draggedSupportId, DeckDragMode mode)
    {
        // An empty source, a same-slot drop or an out-of-range index does nothing.
        if (sourceIndex < 0 || sourceIndex >= Capacity ||
            targetIndex < 0 || targetIndex >= Capacity ||
            targetIndex == sourceIndex || slots[sourceIndex].IsEmpty)
        {
            return;
        }
        var source = slots[sourceIndex];
        var target = slots[targetIndex];
        // A split source, or a Split drop onto an occupied slot, moves only the dragged option.
        if (source.IsSplit || (!target.IsEmpty && mode == DeckDragMode.Split))
        {
            MoveOneOption(source, target, draggedSupportId);
        }
        else
        {
            // A whole-slot move onto an empty target swaps with the empty list, which moves the
            // cards and leaves the source empty.
            SwapSlots(source, target);
        }
    }

    private void AddOption(DeckSlotState slot, UmaSupportCard card, int limitBreak)
    {
        slot.Options.Add(card);
        ClearFlexIfFilled(slot);
        limitBreaks[card.SupportId] = limitBreak;
    }

    private static void ClearFlexIfFilled(DeckSlotState slot)
    {
        if (slot.IsEmpty)
        {
            return;
        }
        slot.Flex = DeckSlotFlex.None;
        slot.FlexType = null;
    }

    private void EnsureAtMostOneBorrowSlot()
    {
        var borrowSlots = slots.Where(slot => slot.IsBorrow).ToList();
        if (borrowSlots.Count <= 1)
        {
            return;
        }
        foreach (var slot in borrowSlots.Skip(1))
        {
            slot.IsBorrow = false;
        }
    }

    private void SwapSlots(DeckSlotState source, DeckSlotState target)
    {
        // Copied because the source list is cleared before the target's cards are added to it.
        var sourceOptions = source.Options.ToList();
        source.Options.Clear();
        source.Options.AddRange(target.Options);
        target.Options.Clear();
        target.Options.AddRange(sourceOptions);
        // A slot that receives cards loses its flex; one left empty keeps it.
        ClearFlexIfFilled(source);
        ClearFlexIfFilled(target);
        RebuildDerived();
    }

    private void MoveOneOption(DeckSlotState source, DeckSlotState target, int supportId)
    {
        var card = source.Options.FirstOrDefault(option => option.SupportId == supportId);
        // A full target makes the move a no-op, leaving the card in its source.
        if (card == null || target.IsFull)
        {
            return;
        }
        source.Options.Remove(card);
        target.Options.Add(card);
        ClearFlexIfFilled(target);
        RebuildDerived();
    }

    private void RebuildDerived()
    {
        // Slots whose Primary is null contribute nothing here, while the id sets below count every
        // option of every slot.
        FilledCards = Slots.Where(slot => slot.Primary != null).Select(slot => slot.Primary!).ToList();
        var allOptions = Slots.SelectMany(slot => slot.Options).ToList();
        SelectedSupportIds = allOptions.Select(card => card.SupportId).ToHashSet();
        UsedCharIds = allOptions.Select(card => card.CharId).ToHashSet();
    }
}

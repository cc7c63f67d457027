namespace TalriTec.Services.Deck;

/// <summary>
/// Resolves the concrete drop targets for a drag: an origin, a source slot kind and the
/// slot under the cursor decide which actions are offered.
/// </summary>
public static class DeckSlotDropZones
{
    /// <summary>
    /// The drop targets for moving <paramref name="origin"/> onto a specific <paramref name="slot"/>.
    /// When <paramref name="allowSplit"/> is false an occupied slot only offers the whole-slot
    /// Swap or Replace; a split slot source only offers adding as an option.
    /// </summary>
    public static IReadOnlyList<DeckSlotDropZone> For(
        DeckDragOrigin origin, bool sourceIsSplit, DeckSlotState slot, bool allowSplit = true)
    {
        // An empty slot never offers a split, so a drop there always replaces; only the label
        // depends on whether the card comes from the picker or another slot.
        if (slot.IsEmpty)
        {
            return origin == DeckDragOrigin.Picker
                ? [new DeckSlotDropZone(DeckDragMode.Replace, DeckDropZoneKind.Fill, "Add here")]
                : [new DeckSlotDropZone(DeckDragMode.Replace, DeckDropZoneKind.Move, "Move here")];
        }

        // With splitting off, the split source rule below never applies, so a split slot source
        // also gets a whole-slot Swap here.
        if (!allowSplit)
        {
            return origin == DeckDragOrigin.Slot
                ? [new DeckSlotDropZone(DeckDragMode.Replace, DeckDropZoneKind.Swap, "Swap")]
                : [new DeckSlotDropZone(DeckDragMode.Replace, DeckDropZoneKind.Replace, "Replace")];
        }

        // A full slot still returns the split target, marked Full, so the drop zone shows it
        // rather than hiding it.
        var split = slot.IsFull
            ? new DeckSlotDropZone(DeckDragMode.Split, DeckDropZoneKind.Full, "Slot full")
            : new DeckSlotDropZone(DeckDragMode.Split, DeckDropZoneKind.Add, "Add option");

        // Swapping a split source would move every option, so only the single dragged option may
        // move.
        if (origin == DeckDragOrigin.Slot && sourceIsSplit)
        {
            return [split];
        }

        // Replace says "all" when the target slot is itself split, since every option is lost.
        DeckSlotDropZone whole = origin == DeckDragOrigin.Slot
            ? new DeckSlotDropZone(DeckDragMode.Replace, DeckDropZoneKind.Swap, "Swap")
            : new DeckSlotDropZone(DeckDragMode.Replace, DeckDropZoneKind.Replace, slot.IsSplit ? "Replace all" : "Replace");
        return [split, whole];
    }
}

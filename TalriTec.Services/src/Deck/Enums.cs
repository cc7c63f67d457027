/*
 * Enums for deck drag-and-drop state, sharing overlays, sheet picking, and the result of placing
 * an entry into a slot.
 */
namespace TalriTec.Services.Deck;

public enum DeckDragMode
{
    Replace,
    Split,
}

public enum DeckDragOrigin
{
    Slot,
    Picker,
}

public enum DeckDropZoneKind
{
    Fill,
    Move,
    Add,
    Replace,
    Swap,
    Full,
}

public enum DeckPlacementResult
{
    Placed,
    AlreadyInDeck,
    UmaUsedElsewhere,
    SlotFull,
    DeckFull,
    SlotsReserved,
    NoSuchSlot,
}

public enum DeckShareOverlayMode
{
    Stats,
    Skills,
}

public enum DeckSheetPickMode
{
    /// <summary>
    /// None is the first member, so it is the value of any unset field.
    /// </summary>
    None,
    Fill,
    Replace,
    Split,
}

/*
 * Sealed immutable record grouping a drag mode, a zone kind and a string label, compared by value.
 */
namespace TalriTec.Services.Deck;

public sealed record DeckSlotDropZone(DeckDragMode Mode, DeckDropZoneKind Kind, string Label);

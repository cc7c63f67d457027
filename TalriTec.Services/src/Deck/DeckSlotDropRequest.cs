/*
 * Immutable record pairing a slot index with a drag mode; two instances are equal when both values
 * match.
 */
namespace TalriTec.Services.Deck;

public record DeckSlotDropRequest(int SlotIndex, DeckDragMode Mode);

/*
 * Immutable record pairing a slot index with a support id; two instances are equal when both
 * values match.
 */
namespace TalriTec.Services.Deck;

public record DeckSlotOptionRemoval(int SlotIndex, int SupportId);

/*
 * Immutable record holding a type id, a name and an integer value, compared by value.
 */
namespace TalriTec.Services.Deck;

public record DeckSlotOverlay(int TypeId, string Name, int Value);

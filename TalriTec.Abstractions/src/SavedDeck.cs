namespace TalriTec.Abstractions;

/// <summary>A named, ordered deck of slots with optional notes.</summary>
public record SavedDeck(string Name, IReadOnlyList<DeckSlotEntry> Slots, string? Notes = null);

namespace TalriTec.Services.Deck;

/// <summary>Total of one effect type across a deck's cards or chains.</summary>
public record DeckEffectTotal(int TypeId, string Name, int Min, int Max, bool FromSplit = false);

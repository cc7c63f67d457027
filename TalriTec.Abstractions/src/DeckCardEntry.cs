namespace TalriTec.Abstractions;

/// <summary>
/// One candidate support card for a deck slot, with its LB. Two entries for
/// the same support with different LB are distinct entries in a slot's option list.
/// </summary>
/// <param name="SupportId">The support card's Id.</param>
/// <param name="LimitBreak">Limit break stage.</param>
public record DeckCardEntry(int SupportId, int LimitBreak);

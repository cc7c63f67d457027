namespace TalriTec.Services.Veterans;

/// <summary>
/// One fuzzy-matched deck-card name.
/// SupportId 0 = unresolved name.
/// </summary>
public record MatchedDeckCard(
    int Slot,
    int SupportId,
    int LimitBreak,
    bool Borrowed,
    MatchQuality Quality,
    string ReadText,
    ReadSource? Source = null)
{
    public bool Resolved => SupportId > 0;
}

namespace TalriTec.Services.Veterans;

/// <summary>
/// One fuzzy-matched label -> value result.
/// </summary>
public record MatchedField<T>(
    T? Value,
    MatchQuality Quality,
    string ReadText,
    ReadSource? Source = null)
{
    /// <summary>Nothing read.</summary>
    public static MatchedField<T> Missing(T empty) => new(empty, MatchQuality.Missing, "");

    /// <summary>Whether this result is worth recording at all.</summary>
    public bool Keep => Quality != MatchQuality.Missing;
}

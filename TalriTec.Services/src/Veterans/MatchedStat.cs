namespace TalriTec.Services.Veterans;

/// <summary>
/// One matched stat row: its name, value and match quality.
/// </summary>
public record MatchedStat(
    string Name,
    int Value,
    MatchQuality Quality,
    ReadSource? Source = null) : IMatchedCell;

using TalriTec.Abstractions;

namespace TalriTec.Services.Veterans;

/// <summary>
/// One parent (trainee or rental) reduced to what the roster/import flow needs: the card id, its sparks,
/// and the unique-name key.
/// </summary>
public record ParentImport(int CardId, LegacySparks Sparks, string UniqueName);

/// <summary>
/// One resolved spark as read from an OCR'd in-game Factors panel: its display name, its star count,
/// how the text resolved against the catalog, the raw read text, and optionally where it was read from.
/// </summary>
public sealed record MatchedSpark(
    string Kind, int GroupId, string Key, string Name, int Stars, MatchQuality Quality, string ReadText,
    ReadSource? Source = null)
{
    /// <summary>True when the read resolved to a factor group or a catalog key.</summary>
    public bool Resolved => GroupId > 0 || Key.Length > 0;
}

/// <summary>
/// The four spark slots a panel carries: blue (stat), pink (aptitude), unique, and the whites.
/// A slot the read didn't resolve is null / empty.
/// </summary>
public sealed record MatchedSparkGroup(
    bool Trainee, MatchedSpark? Blue, MatchedSpark? Pink, MatchedSpark? Unique,
    IReadOnlyList<MatchedSpark> Whites);

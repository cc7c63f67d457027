using TalriTec.Abstractions;

namespace TalriTec.Services.Veterans;

/// <summary>
/// What a reviewed screenshot hands to ScreenshotApply: the kept fields and their values.
/// </summary>
public record ScreenshotResult(
    ScreenshotFields Fields,
    int CardId,
    int Rating,
    VeteranStats Stats,
    VeteranBuild Build,
    IReadOnlyList<int> SkillIds)
{
    public IReadOnlyList<VeteranDeckCard> Deck { get; init; } = Array.Empty<VeteranDeckCard>();
    public VeteranRaceRecord Record { get; init; } = VeteranRaceRecord.Empty;
    public LegacySparks? Sparks { get; init; }
    public IReadOnlyList<ParentImport> Parents { get; init; } = Array.Empty<ParentImport>();
}

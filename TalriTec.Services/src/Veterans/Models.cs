/*
 * Records for what was read from a veteran screenshot, each value paired with a match quality;
 * ScreenshotMatch bundles the fields and per-cell results, with a shared result for when no modal
 * was found.
 */
using TalriTec.Abstractions;

namespace TalriTec.Services.Veterans;

public record MatchedGrade(
    string Name,
    string Grade,
    MatchQuality Quality,
    ReadSource? Source = null) : IMatchedCell;

public record ScreenshotMatch(
    bool ModalFound,
    bool Clipped,
    MatchedField<int> CardId,
    MatchedField<int> Rating,
    MatchedField<VeteranStats> Stats,
    MatchedField<VeteranBuild> Build,
    IReadOnlyList<MatchedSkill> Skills,
    IReadOnlyList<MatchedStat> StatCells,
    IReadOnlyList<MatchedGrade> GradeCells)
{
    /// <summary>
    /// Shared result for a screenshot with no modal, with every field missing with zero or empty
    /// defaults and no cells.
    /// </summary>
    public static ScreenshotMatch NotFound { get; } = new(
        false,
        false,
        MatchedField<int>.Missing(0),
        MatchedField<int>.Missing(0),
        MatchedField<VeteranStats>.Missing(VeteranStats.Empty),
        MatchedField<VeteranBuild>.Missing(VeteranBuild.Empty),
        Array.Empty<MatchedSkill>(),
        Array.Empty<MatchedStat>(),
        Array.Empty<MatchedGrade>());

    /// <summary>
    /// Deck and Record sit outside the positional parameters, so they stay empty or missing unless
    /// set with an initializer, NotFound included.
    /// </summary>
    public IReadOnlyList<MatchedDeckCard> Deck { get; init; } = Array.Empty<MatchedDeckCard>();
    public MatchedField<VeteranRaceRecord> Record { get; init; } =
        MatchedField<VeteranRaceRecord>.Missing(VeteranRaceRecord.Empty);

    /// <summary>
    /// False whenever no modal was found, even if a field is kept; stat and grade cells don't
    /// count.
    /// </summary>
    public bool HasAnything => ModalFound && (CardId.Keep || Rating.Keep || Stats.Keep || Build.Keep
                                               || Skills.Count > 0 || Deck.Count > 0 || Record.Keep);

    /// <summary>
    /// Counts Plausible qualities among the four fields plus each skill, so a Plausible rating and
    /// two Plausible skills give 3; Deck and Record are ignored.
    /// </summary>
    public int UncertainCount => new[] {CardId.Quality, Rating.Quality, Stats.Quality, Build.Quality}
        .Count(quality => quality == MatchQuality.Plausible)
        + Skills.Count(skill => skill.Quality == MatchQuality.Plausible);
}

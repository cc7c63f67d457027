/*
 * Bundles character card summaries with lists of match reasons keyed by integer.
 */
using TalriTec.Common.Models;
using TalriTec.Services.Shared;

namespace TalriTec.Services.Characters;

public sealed record CharacterBrowseResult(
    List<UmaCharacterCardSummary> Cards,
    Dictionary<int, IReadOnlyList<MatchReason>> MatchReasons);

using TalriTec.Common.Models;

namespace TalriTec.Services.Shared;

/// <summary>
/// View-ready card search result row.
/// </summary>
/// <param name="Support">Support-card data for the rendered result.</param>
/// <param name="Reasons">Reasons explaining why the result matched.</param>
public sealed record CardSearchItem(
    UmaSupportCardSummary Support,
    IReadOnlyList<MatchReason> Reasons);

/// <summary>
/// Displayable explanation attached to a card search result.
/// </summary>
/// <param name="Label">Short label describing the matched field.</param>
/// <param name="Value">Human-readable value shown to the user.</param>
/// <param name="AccentColor">Optional UI accent color that highlights the match reason.</param>
public record MatchReason(
    string Label,
    string Value,
    string? AccentColor = null);

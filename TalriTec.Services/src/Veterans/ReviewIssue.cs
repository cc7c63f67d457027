/*
 * Immutable record for one review item: what was read and how well it matched, its candidate
 * choices, and optional callbacks to search, enter text, confirm or drop it.
 */
using System;
using System.Collections.Generic;

namespace TalriTec.Services.Veterans;

public sealed record ReviewIssue
{
    public required ReviewIssueKind Kind { get; init; }
    public required string Label { get; init; }
    public string ReadText { get; init; } = "";
    public string Reading { get; init; } = "";
    public required MatchQuality Quality { get; init; }
    public ReadSource? Source { get; init; }
    /// <summary>
    /// Defaults to a shared empty array, so callers can enumerate choices without a null check.
    /// </summary>
    public IReadOnlyList<ReviewChoice> Choices { get; init; } = Array.Empty<ReviewChoice>();
    public Func<string, IReadOnlyList<ReviewChoice>>? Search { get; init; }
    public Action<string>? Enter { get; init; }
    public Action? Confirm { get; init; }
    public Action? Drop { get; init; }
}

using System.Collections.Generic;

namespace TalriTec.Abstractions;

/// <summary>
/// Toggles for what a shared deck shows. <c>OverlayTypeIds</c>
/// is the set of support types to overlay (up to
/// <see cref="MaxOverlayTypeIds"/>) and
/// <c>ShowLimitBreak</c> overlays each card's limit break.
/// <c>ShowUnreleased</c> controls whether unreleased cards are included.
/// </summary>
public record DeckShareOptions(
    IReadOnlyList<int> OverlayTypeIds,
    bool ShowLimitBreak = true,
    bool ShowUnreleased = true,
    IReadOnlyList<int>? SkillIds = null,
    bool ShowNotes = false,
    bool ShowFlexOverlays = false)
{
    public const int MaxOverlayTypeIds = 3;
    public const int MaxShareSkillIds = 15;
    public const int MaxShareSkillsPerCard = 6;

    /// <summary>No overlay types or skills; LB and unreleased cards shown, notes and flex overlays hidden.</summary>
    public static readonly DeckShareOptions Default = new(Array.Empty<int>());

    /// <summary>Cards and LB only, with the deck's notes.</summary>
    public static readonly DeckShareOptions Simple =
        new(Array.Empty<int>(), ShowNotes: true);

    /// <summary>
    /// Guide skills to overlay; <c>null</c> becomes an empty list.
    /// </summary>
    public IReadOnlyList<int> SkillIds { get; init; } = SkillIds ?? Array.Empty<int>();
}

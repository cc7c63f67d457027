/*
 * Records how one labelled skill trigger differs, either as a whole-trigger change kind or as
 * separate condition, timing and effect change lists.
 */
using TalriTec.Common.Models;

namespace TalriTec.Services.Skills;

public sealed record SkillTriggerDiff
{
    public string Label { get; init; }
    public SkillChangeKind? WholeTrigger { get; init; }

    /// <summary>DB built-in trigger without an explicit JSON override: condition/value UI falls back to the whole trigger.</summary>
    public UmaSkillTrigger? FullTrigger { get; init; }

    public IReadOnlyList<SkillConditionChange> Conditions { get; init; } = [];
    public IReadOnlyList<SkillTimingChange> Timings { get; init; } = [];
    public IReadOnlyList<SkillEffectChange> Effects { get; init; } = [];

    /// <summary>
    /// FullTrigger alone does not make this true, and the lists start empty rather than null, so a
    /// fresh diff reports no changes.
    /// </summary>
    public bool HasChanges => WholeTrigger is not null || Conditions.Count > 0 || Timings.Count > 0 || Effects.Count > 0;
}

/// <summary>
/// PreviousRaw and PreviousText default to null when a caller omits them.
/// </summary>
public sealed record SkillConditionChange(
    string Raw,
    string Text,
    SkillChangeKind Kind,
    string? PreviousRaw = null,
    string? PreviousText = null);

public sealed record SkillTimingChange(string Label, double Before, double After);

public sealed record SkillEffectChange(
    int Type,
    string Name,
    double? Before,
    double? After,
    SkillChangeKind Kind);

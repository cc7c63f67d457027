/*
 * Maps each skill kind to the label, colour and position a display uses for it; any kind other
 * than the four named ones falls back to "Other", a grey colour and order 4, so it sorts last.
 */
using TalriTec.Common.Models;

namespace TalriTec.Services.Skills;

/// <summary>Display label, hex colour, and sort order for a skill category.</summary>
public static class SkillKindVisuals
{
    /// <summary>The kinds offered as a filter.</summary>
    public static readonly IReadOnlyList<SkillKind> Filterable =
        new[] { SkillKind.Speed, SkillKind.Acceleration, SkillKind.Recovery, SkillKind.Debuff };

    public static string Label(SkillKind kind) => kind switch
    {
        SkillKind.Speed => "Speed",
        SkillKind.Acceleration => "Acceleration",
        SkillKind.Recovery => "Recovery",
        SkillKind.Debuff => "Debuff",
        _ => "Other"
    };

    public static string Hex(SkillKind kind) => kind switch
    {
        SkillKind.Speed => "#1E88E5",
        SkillKind.Acceleration => "#F9A825",
        SkillKind.Recovery => "#2E7D32",
        SkillKind.Debuff => "#8E24AA",
        _ => "#90A4AE"
    };

    /// <summary>
    /// The order matches the sequence of Filterable, so sorting by it lists kinds as the filter
    /// offers them.
    /// </summary>
    public static int Order(SkillKind kind) => kind switch
    {
        SkillKind.Speed => 0,
        SkillKind.Acceleration => 1,
        SkillKind.Recovery => 2,
        SkillKind.Debuff => 3,
        _ => 4
    };
}

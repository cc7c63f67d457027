/*
 * Bundles an optional before/after boolean change with a list of trigger differences into one diff
 * result.
 */
using System.Collections.Generic;

namespace TalriTec.Services.Skills;

public sealed record SkillMechanicsDiffResult(
    SkillGuaranteedChange?             Guaranteed,
    IReadOnlyList<SkillTriggerDiff>    Triggers)
{
    /// <summary>
    /// True only when there is no guaranteed change and no trigger differences.
    /// </summary>
    public bool IsEmpty => Guaranteed is null && Triggers.Count == 0;
}

public sealed record SkillGuaranteedChange(bool Before, bool After);

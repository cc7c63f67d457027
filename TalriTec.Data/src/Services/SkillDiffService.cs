/*
 * Classifies each skill as New, Modified or None by comparing the repository's current skill with
 * the baseline skill that has the same ID, using SkillMechanics.AreEquivalent. The baseline is
 * loaded on the first GetStatus or GetDiff call, under a lock, and then kept for the service's
 * lifetime. GetDiff reuses GetStatus and adds the baseline skill only when the status is Modified.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TalriTec.Common.Models;
using TalriTec.Data.Repositories;
using TalriTec.Data.Support;

namespace TalriTec.Data.Services;

/// <summary>
/// Compares the current skills against the baseline snapshot by their mechanics.
/// </summary>
public sealed class SkillDiffService(
    ISkillBaselineSource baseline,
    IReadRepository<int, UmaSkill> skills) : ISkillDiffService
{
    private readonly Lock gate = new();
    private Dictionary<int, UmaSkill>? baselineById;
    private bool baselineExists;

    public SkillDiffStatus GetStatus(int skillId)
    {
        EnsureLoaded();
        // Without a baseline file every skill reports None, so nothing shows as New.
        if (!baselineExists)
        {
            return SkillDiffStatus.None;
        }

        var current = skills.GetById(skillId);
        // An ID the current repository lacks reports None, even if the baseline has it.
        if (current is null)
        {
            return SkillDiffStatus.None;
        }

        if (!baselineById!.TryGetValue(skillId, out var previous))
        {
            return SkillDiffStatus.New;
        }

        return SkillMechanics.AreEquivalent(current, previous)
            ? SkillDiffStatus.None
            : SkillDiffStatus.Modified;
    }

    public SkillDiff GetDiff(int skillId)
    {
        var status = GetStatus(skillId);
        UmaSkill? before = status == SkillDiffStatus.Modified && baselineById!.TryGetValue(skillId, out var skill)
            ? skill
            : null;

        return new SkillDiff(status, before);
    }

    /// <summary>Loads the baseline on first use.</summary>
    private void EnsureLoaded()
    {
        if (baselineById is not null)
        {
            return;
        }

        // Callers that find the dictionary already set skip the lock. This check runs again after
        // entering because another thread may have finished loading while this one waited.
        using var _ = gate.EnterScope();
        if (baselineById is not null)
        {
            return;
        }

        var loaded = baseline.Load();
        if (loaded is null)
        {
            baselineExists = false;
            // An empty dictionary, not null, marks the load as done so the file is not read again.
            baselineById = [];
            return;
        }

        // Duplicate IDs make ToDictionary throw. baselineById then stays null, and the next call
        // tries the load again.
        var byId = loaded.ToDictionary(skill => skill.Id);
        // baselineExists is set before baselineById because a non-null baselineById is what lets
        // other callers skip the lock and read the flag.
        baselineExists = true;
        baselineById = byId;
    }
}

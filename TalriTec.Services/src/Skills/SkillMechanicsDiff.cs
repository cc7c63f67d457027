/*
 * Compares two versions of one skill and reports only what changed in its mechanics. Compute pairs
 * triggers by position and reports unmatched ones whole. For each matched pair it runs three
 * helpers: condition terms are paired by the text before their operator, timings are compared
 * within a tolerance, and effects are grouped by type and compared by value. Unchanged triggers
 * are dropped, and the guaranteed flag appears only when it differs.
 */
using TalriTec.Common.Models;

namespace TalriTec.Services.Skills;

/// <summary>Computes a structured, mechanics-level diff between two snapshots of the same skill:
/// the guaranteed flag, and per trigger its conditions, timings and effects.</summary>
public static class SkillMechanicsDiff
{
    /// <summary>
    /// Values closer than 0.0001 count as equal, so 1.00005 against 1.0 is no change.
    /// </summary>
    private const double ValueEpsilon = 0.0001;
    private static readonly char[] TermSeparators = new[] { '&', '@' };
    /// <summary>
    /// KeyOf cuts a term at the first of these characters to get its key.
    /// </summary>
    private static readonly char[] Operators = new[] { '>', '<', '=', '!' };

    public static SkillMechanicsDiffResult Compute(UmaSkill previous, UmaSkill current)
    {
        SkillGuaranteedChange? guaranteedChange = previous.IsGuaranteed != current.IsGuaranteed
            ? new SkillGuaranteedChange(previous.IsGuaranteed, current.IsGuaranteed)
            : null;

        var triggerDiffs = new List<SkillTriggerDiff>();
        // Looping to the longer list lets extra triggers on either side surface as whole additions
        // or removals; labels such as "Trigger 2" are set only when either version has more than
        // one trigger.
        int triggerCount = Math.Max(previous.Triggers.Count, current.Triggers.Count);
        bool multipleTriggers = triggerCount > 1;

        for (int i = 0; i < triggerCount; i++)
        {
            string? label = multipleTriggers ? $"Trigger {i + 1}" : null;
            UmaSkillTrigger? before = i < previous.Triggers.Count ? previous.Triggers[i] : null;
            UmaSkillTrigger? after = i < current.Triggers.Count ? current.Triggers[i] : null;

            // FullTrigger carries the whole trigger because there is nothing on the other side to
            // compare field by field.
            if (before is null)
            {
                triggerDiffs.Add(new SkillTriggerDiff { Label = label, WholeTrigger = SkillChangeKind.Added, FullTrigger = after });
                continue;
            }
            if (after is null)
            {
                triggerDiffs.Add(new SkillTriggerDiff { Label = label, WholeTrigger = SkillChangeKind.Removed, FullTrigger = before });
                continue;
            }

            var trigger = new SkillTriggerDiff
            {
                Label = label,
                Conditions = DiffConditions(before, after),
                Timings = DiffTimings(before, after),
                Effects = DiffEffects(before, after)
            };
            // Matched triggers are kept only when HasChanges holds, so unchanged triggers add
            // nothing to the result.
            if (trigger.HasChanges)
            {
                triggerDiffs.Add(trigger);
            }
        }

        return new SkillMechanicsDiffResult(guaranteedChange, triggerDiffs);
    }

    private static List<SkillConditionChange> DiffConditions(UmaSkillTrigger before, UmaSkillTrigger after)
    {
        var beforeTerms = Terms(before);
        var afterTerms = Terms(after);
        var beforeSet = beforeTerms.ToHashSet(StringComparer.Ordinal);
        var afterSet = afterTerms.ToHashSet(StringComparer.Ordinal);

        // Differences are by exact text; a term present on both sides is never reported.
        var removed = beforeTerms.Where(t => !afterSet.Contains(t)).ToList();
        var added = afterTerms.Where(t => !beforeSet.Contains(t)).ToList();

        var changes = new List<SkillConditionChange>();
        // Added terms are indexed by key so a removed term can pair with one that tests the same
        // quantity, e.g. removing "distance>1000" and adding "distance>1200" share key "distance"
        // and become one Modified change.
        var addsByKey = added.ToLookup(KeyOf, StringComparer.Ordinal);
        var pairedAdds = new HashSet<string>(StringComparer.Ordinal);

        foreach (var term in removed)
        {
            // pairedAdds keeps an added term from pairing with more than one removal; any unpaired
            // additions are reported as Added afterwards.
            var match = addsByKey[KeyOf(term)].FirstOrDefault(candidate => !pairedAdds.Contains(candidate));
            if (match is not null)
            {
                pairedAdds.Add(match);
                string newHuman = SkillConditionHumanizer.Humanize(match);
                string oldHuman = SkillConditionHumanizer.Humanize(term);
                // A pair whose two terms both humanize to empty text is skipped, as are lone terms
                // with empty text.
                if (oldHuman.Length > 0 || newHuman.Length > 0)
                {
                    changes.Add(new SkillConditionChange(match, newHuman, SkillChangeKind.Modified, term, oldHuman));
                }
            }
            else
            {
                string human = SkillConditionHumanizer.Humanize(term);
                if (human.Length > 0)
                {
                    changes.Add(new SkillConditionChange(term, human, SkillChangeKind.Removed));
                }
            }
        }

        foreach (var term in added.Where(t => !pairedAdds.Contains(t)))
        {
            string human = SkillConditionHumanizer.Humanize(term);
            if (human.Length > 0)
            {
                changes.Add(new SkillConditionChange(term, human, SkillChangeKind.Added));
            }
        }

        return changes;
    }

    private static List<SkillTimingChange> DiffTimings(UmaSkillTrigger before, UmaSkillTrigger after)
    {
        var changes = new List<SkillTimingChange>();
        if (Math.Abs(before.DurationSeconds - after.DurationSeconds) > ValueEpsilon)
        {
            changes.Add(new SkillTimingChange("Duration", before.DurationSeconds, after.DurationSeconds));
        }
        if (Math.Abs(before.CooldownSeconds - after.CooldownSeconds) > ValueEpsilon)
        {
            changes.Add(new SkillTimingChange("Cooldown", before.CooldownSeconds, after.CooldownSeconds));
        }
        return changes;
    }

    private static List<SkillEffectChange> DiffEffects(UmaSkillTrigger before, UmaSkillTrigger after)
    {
        var changes = new List<SkillEffectChange>();
        // Each effect type from either side is visited once, so types present in only one version
        // are reported too.
        foreach (int type in before.Effects.Select(effect => effect.Type).Concat(after.Effects.Select(effect => effect.Type)).Distinct())
        {
            var beforeEffects = before.Effects.Where(effect => effect.Type == type).ToList();
            var afterEffects = after.Effects.Where(effect => effect.Type == type).ToList();
            // The newer name is preferred, falling back to the old one when the type was removed.
            string? name = (afterEffects.FirstOrDefault() ?? beforeEffects.FirstOrDefault())?.Name;

            // One effect of the type on each side gives at most a single Modified entry; any other
            // count is compared as sets of values.
            if (beforeEffects.Count == 1 && afterEffects.Count == 1)
            {
                if (Math.Abs(beforeEffects[0].Value - afterEffects[0].Value) > ValueEpsilon)
                {
                    changes.Add(new SkillEffectChange(type, name, beforeEffects[0].Value, afterEffects[0].Value, SkillChangeKind.Modified));
                }
                continue;
            }

            var beforeValues = beforeEffects.Select(effect => effect.Value).ToList();
            var afterValues = afterEffects.Select(effect => effect.Value).ToList();

            // Values with no counterpart within tolerance on the other side become Removed or
            // Added; e.g. {0.1, 0.2} before and {0.2, 0.3} after give Removed 0.1 and Added 0.3.
            foreach (double value in beforeValues
                .Where(current => !afterValues.Any(other => Math.Abs(other - current) <= ValueEpsilon)))
            {
                changes.Add(new SkillEffectChange(type, name, value, null, SkillChangeKind.Removed));
            }
            foreach (double value in afterValues
                .Where(current => !beforeValues.Any(other => Math.Abs(other - current) <= ValueEpsilon)))
            {
                changes.Add(new SkillEffectChange(type, name, null, value, SkillChangeKind.Added));
            }
        }
        return changes;
    }

    /// <summary>
    /// Precondition and condition terms are merged into one list, so a term moving between them is
    /// not reported.
    /// </summary>
    private static List<string> Terms(UmaSkillTrigger trigger) =>
        SplitTerms(trigger.Precondition).Concat(SplitTerms(trigger.Condition)).ToList();

    private static IEnumerable<string> SplitTerms(string? raw) =>
        string.IsNullOrEmpty(raw)
            ? Array.Empty<string>()
            : raw.Split(TermSeparators, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Where(term => term != "always==1");

    /// <summary>
    /// The key is the text before the first operator character; a term with no operator is its own
    /// key, e.g. "corner==1" gives "corner".
    /// </summary>
    private static string KeyOf(string term)
    {
        int index = term.IndexOfAny(Operators);
        return index >= 0 ? term.Substring(0, index) : term;
    }
}

/*
 * Decides whether two skills behave alike. It compares the guaranteed flag, then each trigger by
 * position: condition strings ordinally, duration, cooldown, then every effect's type and value.
 * Numbers match within ValueEpsilon, so small floating-point noise does not split skills, and
 * names, descriptions and ids play no part.
 */
using TalriTec.Common.Models;

namespace TalriTec.Data.Support;

public static class SkillMechanics
{
    private const double ValueEpsilon = 0.0001d;

    public static bool AreEquivalent(UmaSkill current, UmaSkill previous)
    {
        // Counts are compared first so the loop below never indexes past the end of
        // previous.Triggers.
        if (current.IsGuaranteed != previous.IsGuaranteed
            || current.Triggers.Count != previous.Triggers.Count)
        {
            return false;
        }

        for (var index = 0; index < current.Triggers.Count; index++)
        {
            if (!TriggersEquivalent(current.Triggers[index], previous.Triggers[index]))
            {
                return false;
            }
        }

        return true;
    }

    private static bool TriggersEquivalent(UmaSkillTrigger current, UmaSkillTrigger previous)
    {
        if (!string.Equals(current.Precondition, previous.Precondition, StringComparison.Ordinal)
            || !string.Equals(current.Condition, previous.Condition, StringComparison.Ordinal)
            || Math.Abs(current.DurationSeconds - previous.DurationSeconds) > ValueEpsilon
            || Math.Abs(current.CooldownSeconds - previous.CooldownSeconds) > ValueEpsilon
            || current.Effects.Count != previous.Effects.Count)
        {
            return false;
        }

        // Effects are paired by position, so the same effects in a different order count as
        // different.
        for (var index = 0; index < current.Effects.Count; index++)
        {
            if (current.Effects[index].Type != previous.Effects[index].Type
                || Math.Abs(current.Effects[index].Value - previous.Effects[index].Value) > ValueEpsilon)
            {
                return false;
            }
        }

        return true;
    }
}

/*
 * Static predicates decide whether a support card summary passes a deck filter on rarity, type,
 * stat thresholds at a limit break, and skill availability. Empty rarity, type or skill criteria
 * sets accept every card. Stat checks read effect values through StatValue, and skill checks ask a
 * caller-supplied lookup which supports grant a skill.
 */
using TalriTec.Common.Models;
using TalriTec.Services.Shared;

namespace TalriTec.Services.Deck;

public static class SupportFilter
{
    public const int MaxLimitBreak = 4;

    /// <summary>
    /// Returns the support ids offering a skill as a hint and as an event, or null when the skill
    /// has no known sources.
    /// </summary>
    public delegate (HashSet<int> Hints, HashSet<int> Events)? SkillSourceLookup(int skillId);

    public static bool MatchesRarity(UmaSupportCardSummary support, DeckFilterState filter)
        => filter.Rarities.Count == 0 || filter.Rarities.Contains(support.Rarity);

    public static bool MatchesType(UmaSupportCardSummary support, DeckFilterState filter)
        => filter.Types.Count == 0 || filter.Types.Contains(support.Type);

    /// <summary>
    /// All on an empty constraint list is true, so a filter without stat constraints accepts every
    /// card.
    /// </summary>
    public static bool MatchesStats(UmaSupportCardSummary support, DeckFilterState filter, int limitBreak)
        => filter.StatConstraints.All(constraint => SatisfiesStat(support, constraint, limitBreak));

    // Minimum limit break (0..MaxLimitBreak) at which this constraint holds; null if unreachable.
    public static int? RequiredLimitBreak(UmaSupportCardSummary support, StatConstraint constraint)
    {
        // Scanning upward makes the first passing level the lowest; a card whose value reaches the
        // minimum first at level 2 returns 2.
        for (var lb = 0; lb <= MaxLimitBreak; lb++)
            if (SatisfiesStat(support, constraint, lb))
                return lb;

        return null;
    }

    public static bool MatchesSkills(
        UmaSupportCardSummary support,
        DeckFilterState filter,
        SkillSourceLookup sources)
    {
        if (filter.SkillCriteria.Count == 0)
            return true;

        // Any mode passes when one criterion is granted; every other mode value requires all of
        // them.
        return filter.SkillMatch == SkillMatchMode.Any
            ? filter.SkillCriteria.Any(criterion => GrantsSkill(support.SupportId, criterion, sources))
            : filter.SkillCriteria.All(criterion => GrantsSkill(support.SupportId, criterion, sources));
    }

    // Value of an effect type at the requested limit break; absent stats count as 0.
    public static int StatValue(UmaSupportCardSummary support, int typeId, int limitBreak)
        => support.Effects.FirstOrDefault(effect => effect.TypeId == typeId)?.ValueAt(limitBreak) ?? 0;

    public static bool GrantsSkill(int supportId, SkillCriterion criterion, SkillSourceLookup sources)
    {
        // A null lookup result fails the pattern, so a skill with no known sources never matches.
        if (sources(criterion.SkillId) is not var (hints, events))
            return false;

        return criterion.Source switch
        {
            SkillSourceFilter.Hint => hints.Contains(supportId),
            SkillSourceFilter.Event => events.Contains(supportId),
            _ => hints.Contains(supportId) || events.Contains(supportId)
        };
    }

    private static bool SatisfiesStat(UmaSupportCardSummary support, StatConstraint constraint, int limitBreak)
    {
        var value = StatValue(support, constraint.TypeId, limitBreak);
        // AnyNonZero ignores MinValue and only needs a positive value.
        return constraint.AnyNonZero ? value > 0 : value >= constraint.MinValue;
    }
}

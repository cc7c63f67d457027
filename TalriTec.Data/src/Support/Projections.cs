/*
 * Turns cards, support cards and skills into summary records. A character card keeps its core
 * fields plus one merged skill id list. A support card gets one row per effect type, with values
 * summed at each of five limit-break levels. A skill is classified into a kind, and its trigger
 * conditions, effect names, unique owners and variants are flattened into lists.
 */
using TalriTec.Common.Models;

namespace TalriTec.Data.Support;

public static class Projections
{
    /// <summary>
    /// This is the length of every per-type value array, and index LimitBreakCount - 1 (4) is the
    /// top level used for filtering and for the headline value.
    /// </summary>
    private const int LimitBreakCount = 5;

    public static UmaCharacterCardSummary ToSummary(this UmaCharacterCard card) => new(
        card.CardId,
        card.CharId,
        card.Name,
        card.Title,
        card.Rarity)
    {
        Aptitudes = card.Aptitudes,
        StatBonuses = card.StatBonuses,
        SkillIds = card.InnateSkills
            .Concat(card.AwakeningSkills)
            .Concat(card.EventSkills)
            .Concat(card.UniqueSkills)
            .Distinct()
            .ToList(),
        IsGlobal = card.IsGlobal,
        ReleasedAt = card.ReleasedAt
    };

    public static UmaSupportCardSummary ToSummary(this UmaSupportCard support) => new(
        support.SupportId,
        support.CharId,
        support.CharName,
        support.Title,
        support.Rarity,
        support.Type)
    {
        Effects = SummarizeEffects(support),
        IsGlobal = support.IsGlobal,
        ReleasedAt = support.ReleasedAt
    };

    public static UmaSkillSummary ToSummary(this UmaSkill skill)
    {
        // The effects of all triggers are flattened once and shared by KindOf and the Effects
        // list.
        var effects = skill.Triggers.SelectMany(trigger => trigger.Effects).ToList();

        return new UmaSkillSummary(
            skill.Id,
            skill.Name,
            skill.Description,
            skill.IconId,
            skill.IconColor,
            skill.Rarity,
            skill.Cost)
        {
            Kind = KindOf(skill, effects),
            Category = skill.Category,
            IsUnique = IsUniqueSkill(skill),
            OwnerNames = skill.CharacterCardSources
                .Where(source => source.SourceType == SkillCharSourceType.Unique)
                .Select(source => source.CharacterName)
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .Distinct()
                .ToList(),
            HasEvent = skill.CharacterCardSources.Any(source => source.SourceType == SkillCharSourceType.Event)
                       || skill.SupportCardSources.Any(source => source.SourceType == SkillSupportSourceType.Event),
            IsCharacterExclusive = skill.CharacterCardSources.Count > 0 && skill.SupportCardSources.Count == 0,
            Conditions = skill.Triggers.SelectMany(trigger => new[] { trigger.Precondition, trigger.Condition })
                .Where(condition => !string.IsNullOrWhiteSpace(condition))
                .Distinct()
                .ToList(),
            Effects = effects.Select(effect => effect.Name).Where(name => !string.IsNullOrWhiteSpace(name)).Distinct().ToList(),
            VariantIds = skill.Variants.Select(variant => variant.Id).Distinct().ToList()
        };
    }

    /// <summary>
    /// A Set category skill counts as unique even with no Unique source.
    /// </summary>
    private static bool IsUniqueSkill(UmaSkill skill) =>
        skill.Category == SkillCategory.Set
        || skill.CharacterCardSources.Any(source => source.SourceType == SkillCharSourceType.Unique);

    /// <summary>
    /// Checks run in a fixed order and the first match wins. A skill with a positive type 9 effect
    /// and a type 31 effect is therefore Recovery. Type 9 counts only with a value above zero.
    /// </summary>
    private static SkillKind KindOf(UmaSkill skill, IReadOnlyList<UmaSkillEffect> effects)
    {
        if (IsDebuff(skill, effects))
        {
            return SkillKind.Debuff;
        }

        if (effects.Any(effect => effect.Type == 9 && effect.Value > 0))
        {
            return SkillKind.Recovery;
        }

        if (effects.Any(effect => effect.Type == 31))
        {
            return SkillKind.Multiplier;
        }

        if (effects.Any(effect => effect.Type is 1 or 21 or 22 or 27))
        {
            return SkillKind.Stats;
        }

        return SkillKind.Other;
    }

    // Names ending in × are debuffs, as are skills whose every effect is negative,
    // unless one of their effects has type 13 or 14.
    private static bool IsDebuff(UmaSkill skill, IReadOnlyList<UmaSkillEffect> effects)
    {
        // Trailing whitespace is trimmed first, so a name ending in "× " still matches.
        if (skill.Name.TrimEnd().EndsWith('×'))
        {
            return true;
        }

        // Because the name test runs first, this exemption never clears a name ending in ×.
        if (effects.Any(effect => effect.Type is 13 or 14))
        {
            return false;
        }

        // The Count guard is needed because All is true on an empty list, so without it a skill
        // with no effects would be a debuff.
        return effects.Count > 0 && effects.All(effect => effect.Value < 0);
    }

    // Conditional unique lines stay out of the card view.
    private static List<UmaSupportEffectSummary> SummarizeEffects(UmaSupportCard support)
    {
        // Both maps are keyed by effect type id, so regular and unique effects of one type add
        // into the same row.
        var valuesByType = new Dictionary<int, int[]>();
        var namesByType = new Dictionary<int, string>();

        foreach (var effect in support.Effects)
        {
            Accumulate(valuesByType, namesByType, effect.TypeId, effect.Name, effect.ValueAt);
        }

        foreach (var unique in support.UniqueEffects)
        {
            if (unique.IsConditional)
            {
                continue;
            }

            // A unique effect has one value, and the lambda returns it at every level, so a value
            // of 5 adds 5 to all five slots.
            Accumulate(valuesByType, namesByType, unique.TypeId, unique.Name, _ => unique.Value);
        }

        // A type whose top-level total is zero or below is dropped even if lower levels are
        // positive. The top value becomes the headline, the whole array is attached, and rows are
        // sorted by type id.
        return valuesByType
            .Where(pair => pair.Value[LimitBreakCount - 1] > 0)
            .Select(pair => new UmaSupportEffectSummary(pair.Key, namesByType[pair.Key], pair.Value[LimitBreakCount - 1])
            {
                ValuesByLimitBreak = pair.Value
            })
            .OrderBy(summary => summary.TypeId)
            .ToList();
    }

    private static void Accumulate(
        Dictionary<int, int[]> valuesByType,
        Dictionary<int, string> namesByType,
        int typeId,
        string name,
        Func<int, int> valueAtLimitBreak)
    {
        if (!valuesByType.TryGetValue(typeId, out var totals))
        {
            totals = new int[LimitBreakCount];
            valuesByType[typeId] = totals;
        }

        // The first non-empty name wins, and an empty name stored earlier is replaced by a later
        // one.
        if (!namesByType.TryGetValue(typeId, out var existing) || string.IsNullOrEmpty(existing))
        {
            namesByType[typeId] = name;
        }

        for (var lb = 0; lb < LimitBreakCount; lb++)
        {
            // The callback is called with levels 0 to 4. For example, regular values 1,2,3,4,5
            // plus a unique 5 give totals [6,7,8,9,10].
            totals[lb] += valueAtLimitBreak(lb);
        }
    }
}

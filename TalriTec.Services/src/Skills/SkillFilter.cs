using TalriTec.Common.Models;
using TalriTec.Data.Search;
using TalriTec.Services.Shared;

namespace TalriTec.Services.Skills;

/// <summary>
/// Each method tests one filter dimension on its own, so a caller combines them and can parse
/// conditions once per skill before calling MatchesTriggers.
/// </summary>
public static class SkillFilter
{
    public static bool MatchesName(UmaSkillSummary skill, string search) =>
        SkillSearchEngine.Matches(skill, search);

    /// <summary>
    /// An empty kind set means no kind filter, so every skill passes rather than none.
    /// </summary>
    public static bool MatchesKind(UmaSkillSummary skill, SkillFilterState filter) =>
        filter.Kinds.Count == 0 || filter.Kinds.Contains(skill.Kind);

    /// <summary>
    /// Rarity 3 and above all count as Unique. SkillTier.All and any unlisted tier let every skill
    /// through.
    /// </summary>
    public static bool MatchesTier(UmaSkillSummary skill, SkillFilterState filter) =>
        filter.Tier switch
        {
            SkillTier.White => skill.Rarity == 1,
            SkillTier.Gold => skill.Rarity == 2,
            SkillTier.Unique => skill.Rarity >= 3,
            _ => true
        };

    /// <summary>A skill is hidden when it has a source whose include flag is turned off.</summary>
    public static bool MatchesSources(UmaSkillSummary skill, SkillFilterState filter) =>
        (filter.IncludeEvent || !skill.HasEvent)
        && (filter.IncludeCharacterExclusive || !skill.IsCharacterExclusive);

    /// <summary>
    /// As with kinds, an empty status set matches every skill.
    /// </summary>
    public static bool MatchesChange(UmaSkillSummary skill, SkillFilterState filter) =>
        filter.ChangeStatuses.Count == 0 || filter.ChangeStatuses.Contains(skill.ChangeStatus);

    /// <summary>A skill's activation requirements, decomposed once for AND/OR matching.</summary>
    public static IReadOnlyList<SkillConditionTerm> ParseConditions(UmaSkillSummary skill) =>
        SkillTriggerTags.Parse(skill.Conditions);

    /// <summary>Whether a skill's parsed conditions satisfy the selected trigger tags under the
    /// chosen AND/OR mode. Matching is against parsed terms, not the raw string.</summary>
    public static bool MatchesTriggers(IReadOnlyList<SkillConditionTerm> terms, SkillFilterState filter)
    {
        // With no tags selected the AND/OR mode is irrelevant and every skill passes.
        if (filter.TriggerTags.Count == 0)
        {
            return true;
        }

        // Only selected labels that name a known tag take part. A label not in
        // SkillTriggerTags.All is ignored, so it can neither match nor exclude.
        var selected = SkillTriggerTags.All.Where(tag => filter.TriggerTags.Contains(tag.Label));
        // In All mode, if none of the selected labels is known, the sequence is empty and All
        // returns true, so every skill passes.
        return filter.TriggerMatch == SkillMatchMode.Any
            ? selected.Any(tag => tag.Matches(terms))
            : selected.All(tag => tag.Matches(terms));
    }
}

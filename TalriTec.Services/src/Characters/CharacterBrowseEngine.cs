using TalriTec.Common.Models;
using TalriTec.Services.Shared;

namespace TalriTec.Services.Characters;

/// <summary>
/// Pure browse computation for characters: filter → order → explain as one call.
/// Holds no UI state.
/// </summary>
public static class CharacterBrowseEngine
{
    /// <summary>
    /// How many sortable criteria the filter currently contributes — one per
    /// aptitude row plus one per stat-bonus row. Skills are match-badged, not
    /// ordered, so they never count here.
    /// </summary>
    public static int SortableCriterionCount(CharacterFilterState filter)
        => filter.Aptitudes.Count + filter.StatBonuses.Count;

    /// <summary>
    /// Reconciles the chosen sort with the filter's current criteria: switches to
    /// the filter sort when the first criterion arrives, and back to newest when
    /// the last one goes. Returns the sort together with the new criterion count.
    /// </summary>
    public static (BrowseSort Sort, int CriterionCount) SyncFilterSort(BrowseSort sort, int previousCriterionCount, CharacterFilterState filter)
    {
        // The previous count is compared rather than the current sort, so a sort the user picks
        // while criteria remain is left alone until the count drops back to zero.
        int count = SortableCriterionCount(filter);
        if (count > 0 && previousCriterionCount == 0)
            sort = BrowseSort.Filter;
        else if (count == 0 && sort == BrowseSort.Filter)
            sort = BrowseSort.Newest;
        return (sort, count);
    }

    /// <summary>
    /// Filters the visible cards by search, rarity, aptitudes, stat bonuses and
    /// skills, orders them, and explains each card's match in one call.
    /// </summary>
    public static CharacterBrowseResult Compute(IEnumerable<UmaCharacterCardSummary> cards, CharacterFilterState filter, BrowseSort sort, BrowseSortDirection direction, Func<UmaCharacterCardSummary, bool> visible)
    {
        // The filters run lazily and are enumerated once by the sort below, so the filter checks
        // run only during sorting.
        IEnumerable<UmaCharacterCardSummary> matched = cards.Where(visible)
            .Where(card => CharacterFilter.MatchesSearch(card, filter))
            .Where(card => CharacterFilter.MatchesRarity(card, filter))
            .Where(card => CharacterFilter.MatchesAptitudes(card, filter))
            .Where(card => CharacterFilter.MatchesStatBonuses(card, filter))
            .Where(card => CharacterFilter.MatchesSkills(card, filter));

        List<UmaCharacterCardSummary> result = SortResults(matched, filter, sort, direction);

        // Cards with no reasons get no entry, so consumers must treat a missing key as an empty
        // list.
        Dictionary<int, IReadOnlyList<MatchReason>> reasons = new();
        foreach (UmaCharacterCardSummary card in result)
        {
            IReadOnlyList<MatchReason> why = BuildReasons(card, filter);
            if (why.Count > 0) reasons[card.CardId] = why;
        }
        return new CharacterBrowseResult(result, reasons);
    }

    private static List<UmaCharacterCardSummary> SortResults(IEnumerable<UmaCharacterCardSummary> matched, CharacterFilterState filter, BrowseSort sort, BrowseSortDirection direction)
    {
        IOrderedEnumerable<UmaCharacterCardSummary>? ordered = null;

        // Filter sort leads with your grades, in the order you added them.
        if (sort == BrowseSort.Filter)
        {
            foreach (AptitudeCriterion criterion in filter.Aptitudes)
            {
                // A criterion whose key has no known dimension is skipped both here and in
                // BuildReasons, so it neither orders nor explains.
                AptitudeDimension? dimension = CharacterFilter.Dimensions.FirstOrDefault(d => d.Key == criterion.Key);
                if (dimension is null) continue;
                // Each chained key breaks ties left by the one before, so the first criterion
                // added dominates the order.
                ordered = BrowseOrdering.Chain(matched, ordered, card =>
                {
                    UmaAptitudes? aptitudes = card.Aptitudes;
                    // A card without aptitudes ranks as 0, so it groups with the lowest grades
                    // instead of being dropped.
                    return aptitudes is null ? 0 : CharacterFilter.GradeRank(dimension.Get(aptitudes));
                }, direction);
            }
            foreach (StatBonusCriterion criterion in filter.StatBonuses)
            {
                StatBonusDimension? dimension = CharacterFilter.StatDimensions.FirstOrDefault(d => d.Key == criterion.Key);
                if (dimension is null) continue;
                ordered = BrowseOrdering.Chain(matched, ordered, card =>
                {
                    UmaStatBonuses? bonuses = card.StatBonuses;
                    return bonuses is null ? 0 : dimension.Get(bonuses);
                }, direction);
            }
        }

        // The base key is always chained last and acts as a tie-breaker after any filter keys.
        // With Filter sort it falls to the default branch, so ties are broken by release time and
        // then by card id.
        IOrderedEnumerable<UmaCharacterCardSummary> result = sort switch
        {
            BrowseSort.Name => BrowseOrdering.Chain(matched, ordered, card => card.Name, direction),
            BrowseSort.Rarity => BrowseOrdering.Chain(matched, ordered, card => card.Rarity, direction)
                .ThenBy(card => card.Name),
            _ => BrowseOrdering.Chain(matched, ordered, card => (card.ReleasedAt, card.CardId), direction),
        };
        // The list is materialized once, so Compute builds its reasons from the same order it
        // returns.
        return result.ToList();
    }

    /// <summary>
    /// The small exact values a card shows so it visibly earned its place —
    /// one per criterion, in criterion order: aptitudes first, then stat
    /// bonuses, then matched skills.
    /// </summary>
    private static IReadOnlyList<MatchReason> BuildReasons(UmaCharacterCardSummary card, CharacterFilterState filter)
    {
        List<MatchReason> reasons = new();

        UmaAptitudes? aptitudes = card.Aptitudes;
        if (aptitudes is not null)
        {
            foreach (AptitudeCriterion criterion in filter.Aptitudes)
            {
                AptitudeDimension? dimension = CharacterFilter.Dimensions.FirstOrDefault(d => d.Key == criterion.Key);
                if (dimension is not null)
                    reasons.Add(new MatchReason(dimension.Label, dimension.Get(aptitudes)));
            }
        }

        UmaStatBonuses? bonuses = card.StatBonuses;
        if (bonuses is not null)
        {
            foreach (StatBonusCriterion criterion in filter.StatBonuses)
            {
                StatBonusDimension? dimension = CharacterFilter.StatDimensions.FirstOrDefault(d => d.Key == criterion.Key);
                if (dimension is not null)
                    reasons.Add(new MatchReason(dimension.Label, $"+{dimension.Get(bonuses)}%"));
            }
        }

        // Only the skills a card actually has are listed. A skill criterion the card lacks adds no
        // reason and does not count as a mismatch here.
        foreach (SkillCriterion criterion in filter.Skills)
        {
            if (card.SkillIds.Contains(criterion.SkillId))
                reasons.Add(new MatchReason(criterion.SkillName, "✓", "var(--mud-palette-primary)"));
        }

        return reasons;
    }
}

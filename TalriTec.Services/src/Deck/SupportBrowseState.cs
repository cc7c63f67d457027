/*
 * Saves and restores a deck's support card browse settings. Capture builds a record from the
 * search text, sort, direction, roster view and a DeckFilterState. ApplyTo writes only the filter
 * part back onto a DeckFilterState, so the caller restores Search, Sort, Direction and RosterView
 * itself. Stat constraints and skill criteria are copied into new objects both ways, so a snapshot
 * and a live filter never share those entries.
 */
using TalriTec.Common.Models;
using TalriTec.Services.Roster;
using TalriTec.Services.Shared;

namespace TalriTec.Services.Deck;

/// <summary>
/// Snapshot of the support card browse filter, search box text, and roster view
/// mode for a saved deck.
/// </summary>
public sealed record SupportBrowseState
{
    public string Search { get; init; } = "";
    public BrowseSort Sort { get; init; } = BrowseSort.Newest;
    public BrowseSortDirection Direction { get; init; }
    /// <summary>
    /// The list properties start empty, so ApplyTo's loops still run on a record built without
    /// them.
    /// </summary>
    public List<int> Rarities { get; init; } = new();
    public List<SupportCardType> Types { get; init; } = new();
    public List<StatConstraint> StatConstraints { get; init; } = new();
    public List<SkillCriterion> SkillCriteria { get; init; } = new();
    public SkillMatchMode SkillMatch { get; init; }
    public RosterView RosterView { get; init; }

    /// <summary>
    /// Rarities and Types are copied with ToList, so later edits to the filter's lists don't change
    /// this snapshot.
    /// </summary>
    public static SupportBrowseState Capture(string search, BrowseSort sort, BrowseSortDirection direction, DeckFilterState filter,
        RosterView rosterView) => new()
    {
        Search = search,
        Sort = sort,
        Direction = direction,
        Rarities = filter.Rarities.ToList(),
        Types = filter.Types.ToList(),
        StatConstraints = filter.StatConstraints.Select(constraint => new StatConstraint
        {
            TypeId = constraint.TypeId,
            Name = constraint.Name,
            MinValue = constraint.MinValue,
            AnyNonZero = constraint.AnyNonZero,
        }).ToList(),
        SkillCriteria = filter.SkillCriteria.Select(criterion => new SkillCriterion
        {
            SkillId = criterion.SkillId,
            SkillName = criterion.SkillName,
            Source = criterion.Source,
        }).ToList(),
        SkillMatch = filter.SkillMatch,
        RosterView = rosterView,
    };

    public void ApplyTo(DeckFilterState filter)
    {
        // Clear runs before the loops so the filter is rebuilt from this snapshot instead of
        // adding to its current entries.
        filter.Clear();
        foreach (var rarity in Rarities) { filter.Rarities.Add(rarity); }
        foreach (var type in Types) { filter.Types.Add(type); }
        // Each constraint is added as a new copy, so later edits to the filter don't reach back
        // into this record.
        foreach (var constraint in StatConstraints)
        {
            filter.StatConstraints.Add(new StatConstraint
            {
                TypeId = constraint.TypeId,
                Name = constraint.Name,
                MinValue = constraint.MinValue,
                AnyNonZero = constraint.AnyNonZero,
            });
        }
        foreach (var criterion in SkillCriteria)
        {
            filter.SkillCriteria.Add(new SkillCriterion
            {
                SkillId = criterion.SkillId,
                SkillName = criterion.SkillName,
                Source = criterion.Source,
            });
        }
        // SkillMatch is the last filter field written back.
        filter.SkillMatch = SkillMatch;
    }
}

using TalriTec.Common.Models;
using TalriTec.Services.Shared;

namespace TalriTec.Services.Skills;

// Skill Browser's saved browse state. Captures EVERYTHING a visit can change --
// the sort, the direction, and the full filter bar -- not just the search text,
// so revisiting the page restores exactly what was on screen.
public sealed record SkillBrowseState
{
    public string Search { get; init; } = "";

    public SkillSort Sort { get; init; } = SkillSort.Newest;

    // Direction for the column-sortable grid. Stored as the shared flip value (see
    // BrowseSortDirection), so it survives sessions the same way Tier/Kinds do.
    public BrowseSortDirection Direction { get; init; }

    public SkillTier Tier { get; init; }

    public List<SkillKind> Kinds { get; init; } = [];

    public List<SkillDiffStatus> ChangeStatuses { get; init; } = [];

    // Defaults mirror SkillFilterState: event-reputation and unique-skill rows
    // belong in the browse unless the user opts out, so a saved cleared box persists.
    public bool IncludeEvent { get; init; } = true;

    public bool IncludeCharacterExclusive { get; init; } = true;
    public List<string> TriggerTags { get; init; } = [];
    public SkillMatchMode TriggerMatch { get; init; } = SkillMatchMode.Any;

    // One value naming the whole page state, so page code stops threading search, sort,
    // and filter around separately -- Capture here, ApplyTo below.
    public static SkillBrowseState Capture(string search, SkillSort sort, BrowseSortDirection direction,
        SkillFilterState filter) => new()
        {
            Search = search,
            Sort = sort,
            Direction = direction,
            Tier = filter.Tier,
            Kinds = filter.Kinds.ToList(),
            ChangeStatuses = filter.ChangeStatuses.ToList(),
            IncludeEvent = filter.IncludeEvent,
            IncludeCharacterExclusive = filter.IncludeCharacterExclusive,
            TriggerTags = filter.TriggerTags.ToList(),
            TriggerMatch = filter.TriggerMatch,
        };

    // Restores the filter half into a SkillFilterState without replacing the instance,
    // since live filter controls usually hold a reference to it.
    public void ApplyTo(SkillFilterState filter)
    {
        filter.Tier = Tier;
        filter.IncludeEvent = IncludeEvent;
        filter.IncludeCharacterExclusive = IncludeCharacterExclusive;
        filter.TriggerMatch = TriggerMatch;
        Replace(filter.Kinds, Kinds);
        Replace(filter.ChangeStatuses, ChangeStatuses);
        Replace(filter.TriggerTags, TriggerTags);
    }

    private static void Replace<T>(HashSet<T> target, IEnumerable<T> values)
    {
        target.Clear();
        foreach (T value in values) target.Add(value);
    }
}

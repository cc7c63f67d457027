/*
 * Sort and skill-filter options shared by browse lists.
 */
namespace TalriTec.Services.Shared;

public enum BrowseSort
{
    Name,
    Newest,
    Rarity,
    Filter,
}

public enum BrowseSortDirection
{
    /// <summary>
    /// Descending is zero, so it is the default direction.
    /// </summary>
    Descending,
    Ascending,
}

public enum SkillMatchMode
{
    All,
    Any,
}

public enum SkillSourceFilter
{
    Either,
    Hint,
    Event,
}

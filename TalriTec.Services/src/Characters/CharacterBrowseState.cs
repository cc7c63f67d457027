/*
 * Holds a snapshot of the search text, sort order and character filter criteria that is detached
 * from any live CharacterFilterState. Capture copies the filter's lists and builds new criterion
 * objects, so editing the filter after capture leaves the snapshot as it was. ApplyTo writes the
 * criteria back into a filter, copying them again, so one snapshot can be restored more than once.
 */
using System.Collections.Generic;
using System.Linq;
using TalriTec.Services.Shared;

namespace TalriTec.Services.Characters;

public sealed record CharacterBrowseState
{
    /// <summary>
    /// Without Capture, a new instance has an empty search, newest-first descending order, empty
    /// criterion lists and Any skill matching.
    /// </summary>
    public string Search { get; init; } = "";
    public BrowseSort Sort { get; init; } = BrowseSort.Newest;
    public BrowseSortDirection Direction { get; init; } = BrowseSortDirection.Descending;
    public List<int> Rarities { get; init; } = new();
    public List<AptitudeCriterion> Aptitudes { get; init; } = new();
    public List<StatBonusCriterion> StatBonuses { get; init; } = new();
    public List<SkillCriterion> Skills { get; init; } = new();
    public SkillMatchMode SkillMatch { get; init; } = SkillMatchMode.Any;

    /// <summary>
    /// Each criterion is rebuilt field by field rather than shared by reference, so the filter and
    /// the snapshot never hold the same criterion object.
    /// </summary>
    public static CharacterBrowseState Capture(
        string search,
        BrowseSort sort,
        BrowseSortDirection direction,
        CharacterFilterState filter)
        => new()
        {
            Search = search,
            Sort = sort,
            Direction = direction,
            Rarities = filter.Rarities.ToList(),
            Aptitudes = filter.Aptitudes
                .Select(criterion => new AptitudeCriterion
                {
                    Key = criterion.Key,
                    Label = criterion.Label,
                    MinGrade = criterion.MinGrade,
                })
                .ToList(),
            StatBonuses = filter.StatBonuses
                .Select(criterion => new StatBonusCriterion
                {
                    Key = criterion.Key,
                    Label = criterion.Label,
                    MinValue = criterion.MinValue,
                })
                .ToList(),
            Skills = filter.Skills
                .Select(criterion => new SkillCriterion
                {
                    SkillId = criterion.SkillId,
                    SkillName = criterion.SkillName,
                    Source = criterion.Source,
                })
                .ToList(),
            SkillMatch = filter.SkillMatch,
        };

    /// <summary>
    /// Only the filter criteria and match mode are restored; Search, Sort and Direction are not
    /// written here, so the caller must apply them separately.
    /// </summary>
    public void ApplyTo(CharacterFilterState filter)
    {
        // Clear runs before any Add because the loops below only append.
        filter.Clear();
        foreach (var rarity in Rarities)
            filter.Rarities.Add(rarity);
        // New criterion objects are added so that later edits made through the filter cannot reach
        // back into this snapshot's lists.
        foreach (var aptitude in Aptitudes)
            filter.Aptitudes.Add(new AptitudeCriterion
            {
                Key = aptitude.Key,
                Label = aptitude.Label,
                MinGrade = aptitude.MinGrade,
            });
        foreach (var bonus in StatBonuses)
            filter.StatBonuses.Add(new StatBonusCriterion
            {
                Key = bonus.Key,
                Label = bonus.Label,
                MinValue = bonus.MinValue,
            });
        foreach (var skill in Skills)
            filter.Skills.Add(new SkillCriterion
            {
                SkillId = skill.SkillId,
                SkillName = skill.SkillName,
                Source = skill.Source,
            });
        filter.SkillMatch = SkillMatch;
    }
}

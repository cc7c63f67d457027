using TalriTec.Common.Models;

namespace TalriTec.Services.Skills;

/// <summary>Collapses flat skill source rows into one group per card.</summary>
public static class SkillSourceGrouping
{
    /// <summary>Groups flat character rows by card, keeping the order in which cards first appear.</summary>
    public static IReadOnlyList<CharSkillSourceGroup> GroupCharacters(
        IEnumerable<UmaSkillCharSource> sources) =>
        sources
            .GroupBy(source => source.CardId)
            .Select(group => new CharSkillSourceGroup(
                group.Key,
                group.First().CharacterName,
                group.Select(source => source.SourceType).Distinct().OrderBy(type => type).ToList()))
            .ToList();

    /// <summary>Groups flat support rows by card, keeping the order in which cards first appear.</summary>
    public static IReadOnlyList<SupportSkillSourceGroup> GroupSupports(
        IEnumerable<UmaSkillSupportSource> sources) =>
        sources
            .GroupBy(source => source.SupportId)
            .Select(group => new SupportSkillSourceGroup(
                group.Key,
                group.First().CharacterName,
                group.First().CardTitle,
                group.Select(source => source.SourceType).Distinct().OrderBy(type => type).ToList()))
            .ToList();
}

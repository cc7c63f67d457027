using TalriTec.Common.Models;

namespace TalriTec.Data.Search;

/// <summary>
/// The skill search: ranks a skill by its name and its owners' names, with the name's initials and the owners'
/// abbreviations as aliases.
/// </summary>
public static class SkillSearchEngine
{
    /// Null when the skill doesn't match — ranked by <see cref="SearchScoring.RankName"/>.
    public static int? Rank(UmaSkillSummary skill, string text)
    {
        // Rebuilding the query from tokens lower-cases it and collapses runs of whitespace, as
        // RankName expects.
        var tokens = SearchScoring.Tokenize(text);
        var fields = new List<string?> { skill.Name };
        fields.AddRange(skill.OwnerNames);
        var aliases = new HashSet<string>(StringComparer.Ordinal);
        var initials = CharacterAbbreviations.Initials(skill.Name);
        // Single-letter initials are skipped so one-letter queries don't alias-match every skill
        // with a one-word name.
        if (initials.Length >= 2)
            aliases.Add(initials);
        foreach (var owner in skill.OwnerNames)
            foreach (var alias in CharacterAbbreviations.For(owner))
                aliases.Add(alias);
        return SearchScoring.RankName(string.Join(' ', tokens), tokens, fields, aliases);
    }

    /// Whether <see cref="Rank"/> finds the skill at all.
    public static bool Matches(UmaSkillSummary skill, string text) => Rank(skill, text) is not null;
}

namespace TalriTec.Data.Search;

/// <summary>
/// The ranking every search in the app uses: a name field that starts with the query, then one that contains it at a
/// word boundary, then mid-word, then an alias matching the whole query, then every token found somewhere across
/// the fields.
/// </summary>
public static class SearchScoring
{
    /// <summary>
    /// Lower is better: 0 prefix, 1 word-boundary hit, 2 mid-word hit, 3 alias, 4 all tokens spread
    /// across fields, null no match. The query must already be lower-cased, since fields are
    /// lowered and compared ordinally.
    /// </summary>
    public static int? RankName(
        string nameQuery,
        IReadOnlyList<string> tokens,
        IEnumerable<string> fields,
        IReadOnlySet<string>? aliases = null)
    {
        // An empty query matches everything at the top rank.
        if (string.IsNullOrEmpty(nameQuery))
            return 0;

        int? best = null;
        var lower = new List<string>();
        foreach (var field in fields)
        {
            if (string.IsNullOrEmpty(field)) continue;
            var name = field.ToLowerInvariant();
            lower.Add(name);
            // A prefix hit on any field is the best possible rank, so the scan stops early.
            if (name.StartsWith(nameQuery, StringComparison.Ordinal))
                return 0;
            var index = name.IndexOf(nameQuery, StringComparison.Ordinal);
            if (index < 0) continue;
            // Inside the name: a hit at a word boundary ranks above a mid-word one.
            var atWordBoundary = index == 0 || name[index - 1] == ' ';
            var rank = atWordBoundary ? 1 : 2;
            if (best is not { } b || rank < b)
                best = rank;
        }
        if (best is { } hit)
            return hit;

        // No field contains the query as one string: try it as an alias with its spaces removed, then as tokens
        // spread across the fields.
        var squashed = nameQuery.Replace(" ", "");
        // "g s" squashes to "gs", so an initials alias still matches when typed with spaces.
        if (aliases is not null && aliases.Contains(squashed))
            return 3;

        if (tokens.Count > 0)
        {
            // Joining with spaces lets tokens match in different fields, but a single token can
            // also straddle a field boundary.
            var haystack = string.Join(' ', lower);
            if (tokens.All(token => haystack.Contains(token, StringComparison.Ordinal)))
                return 4;
        }

        return null;
    }

    /// <summary>
    /// Splitting on null separators splits on any whitespace.
    /// </summary>
    public static IReadOnlyList<string> Tokenize(string? text) =>
        string.IsNullOrWhiteSpace(text) ? [] : text.ToLowerInvariant().Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries);
}

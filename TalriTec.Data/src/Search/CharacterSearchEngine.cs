using System;
using System.Collections.Generic;
using TalriTec.Common.Models;

namespace TalriTec.Data.Search;

/// <summary>
/// Ranks character cards by the card fields (name, title, aliases, variant tags).
/// </summary>
public static class CharacterSearchEngine
{
    /// <param name="card">Candidate to rank.</param>
    /// <param name="text">Raw search text.</param>
    /// <returns>The rank, or null for no match.</returns>
    public static int? Rank(UmaCharacterCardSummary card, string text)
    {
        // The query is tokenized once; the joined tokens serve as the normalized full phrase and
        // the tokens as individual words.
        var words = SearchScoring.Tokenize(text);
        var variantTags = CharacterVariantTags.ForCard(card.CardId);
        var aliases = CharacterAbbreviations.ForCard(card.Name, card.CardId);

        // Cards without variant tags also answer to "vanilla".
        if (variantTags.Count == 0)
        {
            // Copies into a new set so the "vanilla" alias is not added to a set the abbreviation
            // tables may share.
            aliases = new HashSet<string>(aliases, StringComparer.Ordinal) { CharacterVariantTags.Vanilla };
        }

        // Name, title and variant tags are all ranked as name-like fields, while aliases are
        // passed separately.
        return SearchScoring.RankName(string.Join(' ', words), words, [card.Name, card.Title, .. variantTags], aliases);
    }

    /// <summary>Whether <see cref="Rank"/> finds the card at all.</summary>
    public static bool Matches(UmaCharacterCardSummary card, string text) => Rank(card, text) is not null;
}

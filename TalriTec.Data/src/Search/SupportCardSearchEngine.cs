using TalriTec.Common.Models;

namespace TalriTec.Data.Search;

/// <summary>
/// One query language for support card searches. Words parse first as rarity keywords (`SSR`/`SR`/`R`), then as
/// type keywords (`Speed`/`Stamina`/`Power`/`Guts`/`Wit`/`Pal`/`Group` and their short forms), and narrow the card
/// list with them. What's left is name text, ranked by <see cref="SearchScoring"/>.
/// </summary>
public static class SupportCardSearchEngine
{
    public sealed record Query(
        IReadOnlyList<int> Rarities,
        IReadOnlyList<SupportCardType> Types,
        IReadOnlyList<string> NameTokens)
    {
        public static Query Empty { get; } = new([], [], []);

        /// The free-text remainder after keyword words are pulled out.
        public string NameQuery { get; } = string.Join(' ', NameTokens);

        public bool IsEmpty => Rarities.Count == 0 && Types.Count == 0 && NameTokens.Count == 0;
    }

    /// <summary>
    /// R=1, SR=2, SSR=3, compared against the card's Rarity.
    /// </summary>
    private static readonly Dictionary<string, int> RarityKeywords = new(StringComparer.OrdinalIgnoreCase)
    {
        ["r"] = 1, ["sr"] = 2, ["ssr"] = 3,
    };

    // Short forms players type count as type keywords, not as name text.
    private static readonly Dictionary<string, SupportCardType> TypeKeywords = new(StringComparer.OrdinalIgnoreCase)
    {
        ["speed"] = SupportCardType.Speed, ["spd"] = SupportCardType.Speed, ["sp"] = SupportCardType.Speed,
        ["stamina"] = SupportCardType.Stamina, ["stam"] = SupportCardType.Stamina, ["sta"] = SupportCardType.Stamina, ["st"] = SupportCardType.Stamina, ["stm"] = SupportCardType.Stamina,
        ["power"] = SupportCardType.Power, ["pwr"] = SupportCardType.Power, ["pow"] = SupportCardType.Power, ["p"] = SupportCardType.Power, ["pw"] = SupportCardType.Power,
        ["guts"] = SupportCardType.Guts, ["gut"] = SupportCardType.Guts,
        ["wit"] = SupportCardType.Wit, ["wits"] = SupportCardType.Wit, ["wiz"] = SupportCardType.Wit,
        ["pal"] = SupportCardType.Friend, ["friend"] = SupportCardType.Friend, ["frd"] = SupportCardType.Friend, ["fr"] = SupportCardType.Friend,
        ["group"] = SupportCardType.Group, ["grp"] = SupportCardType.Group,
    };

    /// <summary>
    /// Each word is claimed first as a rarity, then as a type, else kept as name text, so a card
    /// whose name contains "p" or "sr" can't be found by that word. Repeated keywords are kept
    /// once.
    /// </summary>
    public static Query Parse(string? text)
    {
        if (string.IsNullOrWhiteSpace(text))
            return Query.Empty;

        var rarities = new List<int>();
        var types = new List<SupportCardType>();
        var nameTokens = new List<string>();
        foreach (var word in text.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries))
        {
            var lower = word.ToLowerInvariant();
            if (RarityKeywords.TryGetValue(lower, out var rarity))
            {
                if (!rarities.Contains(rarity)) rarities.Add(rarity);
            }
            else if (TypeKeywords.TryGetValue(lower, out var type))
            {
                if (!types.Contains(type)) types.Add(type);
            }
            else nameTokens.Add(lower);
        }

        // A blank or whitespace-only input returns the shared Empty query, which matches every
        // card.
        return new(rarities, types, nameTokens);
    }

    /// Null when the card doesn't match the query's rarity/type filters or its name doesn't match —
    /// <see cref="SearchScoring"/> ranks the name side.
    public static int? Rank(UmaSupportCardSummary card, Query query)
    {
        // Several rarities, or several types, widen the match, while the rarity and type filters
        // narrow it together: "ssr sr speed" means SSR or SR, and Speed.
        if (query.Rarities.Count > 0 && !query.Rarities.Contains(card.Rarity))
            return null;
        if (query.Types.Count > 0 && !query.Types.Contains(card.Type))
            return null;

        var fields = new[] { card.CharName, card.Title };
        // An empty name query ranks 0, so a keyword-only query keeps every card that passes the
        // filters.
        return SearchScoring.RankName(query.NameQuery, query.NameTokens, fields, CharacterAbbreviations.ForSupport(card.CharName, card.SupportId));
    }

    /// The full search, for a client that already has the cards: the matching cards, in the caller's order.
    public static IReadOnlyList<UmaSupportCardSummary> Filter(
        string? text, IEnumerable<UmaSupportCardSummary> cards)
    {
        var query = Parse(text);
        return cards.Where(card => Matches(card, query)).ToList();
    }

    /// Whether the card passes the query: <see cref="Rank(UmaSupportCardSummary, Query)"/> is not null.
    public static bool Matches(UmaSupportCardSummary card, Query query) => Rank(card, query) is not null;
}

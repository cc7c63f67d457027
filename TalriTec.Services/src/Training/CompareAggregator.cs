/*
 * Builds the rows of the support-card comparison table, one row per effect type found on any
 * compared card, with one value per column. First it gathers effect type ids and display names
 * from each card's base effects, its fixed uniques and the conditional uniques that resolve at the
 * card's limit break. Then it scores every card against every gathered type through ValueFor. Each
 * card's conditional-unique settings are looked up by its column id.
 */
namespace TalriTec.Services.Training;

public static class CompareAggregator
{
    public static IReadOnlyList<CompareStatRow> BuildRows(
        IReadOnlyList<CompareCardModel> cards,
        bool showAllRows,
        IReadOnlyDictionary<int, IReadOnlyDictionary<int, int>>? uniqueConfig = null)
    {
        if (cards.Count == 0)
            return Array.Empty<CompareStatRow>();

        // The sorted dictionary orders rows by ascending type id. TryAdd keeps the first name seen
        // for a type, so a name from an earlier card or from base effects wins over later sources.
        var effectNames = new SortedDictionary<int, string>();
        foreach (var entry in cards)
        {
            foreach (var effect in entry.Card.Effects)
                effectNames.TryAdd(effect.TypeId, effect.Name);

            foreach (var unique in entry.Card.UniqueEffects.Where(unique => !unique.IsConditional))
                effectNames.TryAdd(unique.TypeId, unique.Name);

            foreach (var (typeId, _) in CompareUniqueEffects.Resolve(entry.Card, entry.LimitBreak, ConfigFor(uniqueConfig, entry.ColumnId)))
                effectNames.TryAdd(typeId, SupportEffectNames.Get(typeId));
        }

        var rows = new List<CompareStatRow>();
        foreach (var (typeId, name) in effectNames)
        {
            var values = cards.Select(entry => ValueFor(entry, typeId, ConfigFor(uniqueConfig, entry.ColumnId))).ToList();
            // Best is the largest value across the columns; for example, values [5, 0, 12] give a
            // best of 12. Since cards is non-empty here, values always has at least one element.
            var best = values.Count == 0 ? 0 : values.Max();
            // When showAllRows is false, a row is hidden if no card scores above zero, such as [0,
            // 0, -3].
            if (!showAllRows && best <= 0)
                continue;
            rows.Add(new CompareStatRow(typeId, name, values, best));
        }
        return rows;
    }

    private static int ValueFor(
        CompareCardModel entry,
        int typeId,
        IReadOnlyDictionary<int, int>? config)
    {
        // A column's value adds three parts: base effects evaluated at its limit break, fixed
        // uniques counted at their flat Value whatever the limit break, and resolved conditional
        // uniques. For example, 10 + 5 + 3 gives 18.
        var baseValue = entry.Card.Effects.Where(effect => effect.TypeId == typeId).Sum(effect => effect.ValueAt(entry.LimitBreak));
        var fixedUnique = entry.Card.UniqueEffects
            .Where(unique => !unique.IsConditional && unique.TypeId == typeId)
            .Sum(unique => unique.Value);
        var conditional = CompareUniqueEffects.Resolve(entry.Card, entry.LimitBreak, config)
            .Where(resolved => resolved.TypeId == typeId)
            .Sum(resolved => resolved.Amount);
        return baseValue + fixedUnique + conditional;
    }

    /// <summary>
    /// Returns null when there is no config map or the column has no entry, and Resolve then falls
    /// back to each unique's optimum.
    /// </summary>
    private static IReadOnlyDictionary<int, int>? ConfigFor(
        IReadOnlyDictionary<int, IReadOnlyDictionary<int, int>>? uniqueConfig,
        int columnId)
        => uniqueConfig is not null && uniqueConfig.TryGetValue(columnId, out var config)
            ? config
            : null;
}

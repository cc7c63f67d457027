/*
 * Sums a deck's support-card effects into one total list per card type plus one deck-wide list for
 * the effect ids in GlobalEffectTypeIds. Aggregate passes each occupied slot's option cards to
 * AddSlotEffects. That method gets each card's values from CardEffectValues, folds them into a min
 * and max across the options, and Add accumulates the result. A slot with several options
 * therefore adds a range, and Order sorts each list before it is returned.
 */
using TalriTec.Common.Models;
using TalriTec.Services.Training;

namespace TalriTec.Services.Deck;

public static class DeckAggregator
{
    /// <summary>
    /// These ids are excluded from every per-type bucket and are the only ids counted in the global
    /// pass, so no effect lands in both lists.
    /// </summary>
    public static readonly HashSet<int> GlobalEffectTypeIds = [15, 16];

    /// <summary>
    /// Buckets follow the enum's declaration order, so perType does too, minus types with no
    /// matching slot.
    /// </summary>
    private static readonly SupportCardType[] TypeOrder = Enum.GetValues<SupportCardType>();

    public static DeckEffectBreakdown Aggregate(
        IEnumerable<DeckSlotState> slots,
        IReadOnlyDictionary<int, int> limitBreaks)
    {
        List<DeckSlotState> occupied = slots
            .Where(slot => !slot.IsEmpty)
            .ToList();
        var perType = new List<DeckTypeEffects>();

        foreach (SupportCardType bucketType in TypeOrder)
        {
            // A slot joins every bucket that any of its options matches, so a slot mixing two
            // types appears in both.
            List<DeckSlotState> bucket = occupied
                .Where(slot => slot.Options.Any(card => card.Type == bucketType))
                .ToList();

            if (bucket.Count == 0)
            {
                continue;
            }

            var totals = new Dictionary<int, DeckEffectTotal>();

            foreach (DeckSlotState slot in bucket)
            {
                // Only options of this bucket's type are passed on, so an option of another type
                // neither adds effects here nor pulls the slot's minimum down to zero.
                List<UmaSupportCard> bucketOptions = slot.Options
                    .Where(card => card.Type == bucketType)
                    .ToList();
                AddSlotEffects(
                    totals,
                    bucketOptions,
                    slot.IsSplit,
                    limitBreaks,
                    typeId => !GlobalEffectTypeIds.Contains(typeId));
            }

            // A slot with options of two types adds 0 to cardCount and 1 to bucket.Count in each
            // of those buckets.
            int cardCount = bucket.Count(slot => slot.Options.All(card => card.Type == bucketType));
            perType.Add(new DeckTypeEffects(bucketType, cardCount, bucket.Count, Order(totals)));
        }

        var global = new Dictionary<int, DeckEffectTotal>();

        foreach (DeckSlotState slot in occupied)
        {
            // The global pass uses every option regardless of type, so a split slot where one
            // option lacks a global effect gets min 0 for it.
            AddSlotEffects(
                global,
                slot.Options,
                slot.IsSplit,
                limitBreaks,
                GlobalEffectTypeIds.Contains);
        }

        return new DeckEffectBreakdown(perType, Order(global));
    }

    private static void AddSlotEffects(
        Dictionary<int, DeckEffectTotal> totals,
        List<UmaSupportCard> options,
        bool isSplit,
        IReadOnlyDictionary<int, int> limitBreaks,
        Func<int, bool> includeTypeId)
    {
        if (options.Count == 0)
        {
            return;
        }

        // Per effect type, the smallest and largest value any single option card gives, so a split
        // slot adds a range rather than the sum of its options. With options giving 10 and 15, the
        // slot adds min 10, max 15; an option without the effect gives it 0.
        var optionValues = new Dictionary<int, (string Name, int Min, int Max, int Cards)>();

        foreach (UmaSupportCard card in options)
        {
            foreach (var (typeId, value) in CardEffectValues(card, limitBreaks, includeTypeId))
            {
                // Cards counts how many options give this effect at all; it is compared to
                // options.Count below to decide whether the minimum falls to 0.
                optionValues[typeId] = optionValues.TryGetValue(typeId, out var existing)
                    ? (existing.Name, Math.Min(existing.Min, value.Value), Math.Max(existing.Max, value.Value), existing.Cards + 1)
                    : (value.Name, value.Value, value.Value, 1);
            }
        }

        foreach (var (typeId, value) in optionValues)
        {
            Add(totals, typeId, value.Name, value.Cards < options.Count ? 0 : value.Min, value.Max, isSplit);
        }
    }

    private static Dictionary<int, (string Name, int Value)> CardEffectValues(
        UmaSupportCard card,
        IReadOnlyDictionary<int, int> limitBreaks,
        Func<int, bool> includeTypeId)
    {
        var values = new Dictionary<int, (string Name, int Value)>();
        // Cards missing from limitBreaks are valued at SupportFilter.MaxLimitBreak.
        int limitBreak = limitBreaks.GetValueOrDefault(card.SupportId, SupportFilter.MaxLimitBreak);

        // Regular and unique effects with the same type id add together within one card, so values
        // 5 and 3 give 8.
        foreach (var effect in card.Effects.Where(effect => includeTypeId(effect.TypeId)))
        {
            AddCardValue(values, effect.TypeId, effect.Name, effect.ValueAt(limitBreak));
        }

        foreach (var unique in card.UniqueEffects.Where(unique => !unique.IsConditional && includeTypeId(unique.TypeId)))
        {
            AddCardValue(values, unique.TypeId, unique.Name, unique.Value);
        }

        // Conditional unique effects are resolved under a fixed context of zeros and no full bond, so
        // they give the value for that case only.
        var context = new ConditionalUniqueEffectResolver.Context(0, 0, IsFullBond: false);

        foreach (var unique in card.UniqueEffects.Where(unique => unique.IsConditional))
        {
            foreach (var (typeId, value) in ConditionalUniqueEffectResolver.Resolve(unique, context))
            {
                // Resolve can yield several type ids for one effect, so each result is filtered
                // separately, and its name comes from SupportEffectNames.
                if (!includeTypeId(typeId))
                {
                    continue;
                }

                AddCardValue(values, typeId, SupportEffectNames.Get(typeId), value);
            }
        }

        return values;
    }

    private static void AddCardValue(
        Dictionary<int, (string Name, int Value)> values,
        int typeId,
        string name,
        int value)
    {
        // Zero and negative values never create an entry, and the first name seen for a type id is
        // kept.
        if (value <= 0)
        {
            return;
        }

        values[typeId] = values.TryGetValue(typeId, out var existing)
            ? (existing.Name, existing.Value + value)
            : (name, value);
    }

    private static List<DeckEffectTotal> Order(Dictionary<int, DeckEffectTotal> totals)
    {
        // Equal maxima fall back to name order, so the result does not depend on dictionary order.
        return totals.Values
            .OrderByDescending(total => total.Max)
            .ThenBy(total => total.Name)
            .ToList();
    }

    private static void Add(
        Dictionary<int, DeckEffectTotal> totals,
        int typeId,
        string name,
        int min,
        int max,
        bool fromSplit)
    {
        // A contribution without a positive maximum neither creates an entry nor marks it
        // FromSplit.
        if (max <= 0)
        {
            return;
        }

        // Slots adding (0, 10) and (5, 5) total (5, 15), and FromSplit stays true once any split
        // slot contributes.
        DeckEffectTotal? existing = totals.TryGetValue(typeId, out DeckEffectTotal? total) ? total : null;
        totals[typeId] = new DeckEffectTotal(
            typeId,
            name,
            (existing?.Min ?? 0) + min,
            (existing?.Max ?? 0) + max,
            (existing?.FromSplit ?? false) || fromSplit);
    }
}

using System.Collections.Generic;
using System.Linq;
using TalriTec.Common.Models;

namespace TalriTec.Services.Deck;

/// <summary>
/// Aggregated effect totals for a deck, broken down per effect type.
/// </summary>
/// <param name="PerType">Per-type totals.</param>
/// <param name="Global">Totals summed across every type.</param>
public record DeckEffectBreakdown(
    IReadOnlyList<DeckTypeEffects> PerType,
    IReadOnlyList<DeckEffectTotal> Global)
{
    /// <summary>
    /// An empty breakdown.
    /// </summary>
    public static readonly DeckEffectBreakdown Empty = new(Array.Empty<DeckTypeEffects>(), Array.Empty<DeckEffectTotal>());

    /// <summary>
    /// Whether any total in the breakdown comes from the adjustable split.
    /// </summary>
    public bool HasSplitTotals => Global.Any(total => total.FromSplit)
        || PerType.Any(type => type.Totals.Any(total => total.FromSplit));
}

/// <summary>
/// The effect totals of one effect type within a deck.
/// </summary>
/// <param name="Type">The effect type these totals belong to.</param>
/// <param name="CardCount">How many deck cards currently share the type.</param>
/// <param name="MaxCardCount">How many cards the type holds at maximum.</param>
/// <param name="Totals">The aggregated totals.</param>
public record DeckTypeEffects(
    SupportCardType Type,
    int CardCount,
    int MaxCardCount,
    IReadOnlyList<DeckEffectTotal> Totals)
{
    /// <summary>
    /// Whether fewer cards share this type than its maximum.
    /// </summary>
    public bool CountVaries => MaxCardCount > CardCount;
}

/// <summary>
/// One card's limit break level, keyed by its support card id.
/// </summary>
/// <param name="SupportId">The id of the support card.</param>
/// <param name="LimitBreak">The limit break level.</param>
public record DeckCardLimitBreak(int SupportId, int LimitBreak);

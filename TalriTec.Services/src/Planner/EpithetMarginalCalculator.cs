/*
 * Computes, for each selected race and turn pair, how many epithet stat points the schedule would
 * lose without it. It evaluates the full selection once, then again with each pair removed. For
 * keeps the last result, keyed by a copy of the selection, so repeated calls with an equal set
 * reuse it.
 */
using TalriTec.Common.Models;

namespace TalriTec.Services.Planner;

// Marginal stat gain per selected race when removed from the schedule: the
// difference between the stat points of the current plan and those of the
// plan without it.
public sealed class EpithetMarginalCalculator
{
    private Dictionary<(long RaceId, int Turn), int> cache = new();
    private HashSet<(long RaceId, int Turn)> cacheKey = new();

    public static readonly Dictionary<(long RaceId, int Turn), int> None = new();

    public IReadOnlyDictionary<(long RaceId, int Turn), int> For(
        IReadOnlyList<TrackblazerEpithet> epithets,
        HashSet<(long RaceId, int Turn)> selected,
        IReadOnlyList<UmaRace> races)
    {
        // The check compares set contents rather than references, so a new but equal set still
        // hits the cache.
        if (!selected.SetEquals(cacheKey))
        {
            cache = Compute(epithets, selected, races);
            // A copy is stored so that later changes to the caller's set still force a recompute.
            cacheKey = new HashSet<(long RaceId, int Turn)>(selected);
        }

        return cache;
    }

    private static Dictionary<(long RaceId, int Turn), int> Compute(
        IReadOnlyList<TrackblazerEpithet> epithets,
        HashSet<(long RaceId, int Turn)> selected,
        IReadOnlyList<UmaRace> races)
    {
        var total = TrackblazerEpithetEvaluator.TotalStatPoints(TrackblazerEpithetEvaluator.Evaluate(epithets, selected, races));
        var result = new Dictionary<(long RaceId, int Turn), int>();

        // Each pair costs one extra full evaluation on top of the baseline.
        foreach (var item in selected)
        {
            var withoutThis = new HashSet<(long RaceId, int Turn)>(selected);
            withoutThis.Remove(item);

            var totalWithout = TrackblazerEpithetEvaluator.TotalStatPoints(TrackblazerEpithetEvaluator.Evaluate(epithets, withoutThis, races));
            var gain = total - totalWithout;
            // Pairs whose removal costs zero or fewer points are left out of the result.
            if (gain > 0)
            {
                result[item] = gain;
            }
        }

        return result;
    }
}

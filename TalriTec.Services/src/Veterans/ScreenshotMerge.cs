/*
 * Combines several screenshot readings of one view into a single ScreenshotMatch. Only readings
 * whose modal was found take part. Each scalar field keeps its highest-quality kept value, deck
 * cards are chosen per slot, and stat and grade cells per name in a fixed order. Skills are
 * unioned by id, and unresolved reads are added only when they resemble no resolved skill.
 */
using TalriTec.Abstractions;
using TalriTec.Common.Models;

namespace TalriTec.Services.Veterans;

/// <summary>One fact per field per view, keeping the best-scoring reading among the usable ones. Not voting: stars read 2/3/2 merge to 2.</summary>
public static class ScreenshotMerge
{
    public static ScreenshotMatch Of(IReadOnlyList<ScreenshotMatch> matches)
    {
        var used = matches.Where(match => match.ModalFound).ToList();
        // With no reading that found the modal, including empty input, the result is NotFound.
        if (used.Count == 0) return ScreenshotMatch.NotFound;
        return new ScreenshotMatch(
            true, used.All(match => match.Clipped),
            Best(used, match => match.CardId, 0),
            Best(used, match => match.Rating, 0),
            Best(used, match => match.Stats, VeteranStats.Empty),
            Best(used, match => match.Build, VeteranBuild.Empty),
            Union(used),
            BestCells(used, match => match.StatCells, ScreenshotReading.StatNames),
            BestCells(used, match => match.GradeCells, VeteranBuild.Names))
        {
            Deck = BestDeck(used),
            Record = Best(used, match => match.Record, VeteranRaceRecord.Empty),
        };
    }

    private static IReadOnlyList<MatchedDeckCard> BestDeck(List<ScreenshotMatch> matches)
    {
        var deck = new List<MatchedDeckCard>();
        // Quality ties keep the earliest reading because OrderByDescending is stable, and the
        // merged deck is ordered by slot.
        deck.AddRange(matches.SelectMany(match => match.Deck).GroupBy(card => card.Slot)
            .Select(slot => slot.OrderByDescending(card => card.Quality).First()).OrderBy(card => card.Slot));
        return deck;
    }

    private static MatchedField<T> Best<T>(List<ScreenshotMatch> matches, Func<ScreenshotMatch, MatchedField<T>> field, T empty)
        => matches.Select(field).Where(value => value.Keep).OrderByDescending(value => value.Quality).FirstOrDefault() ?? MatchedField<T>.Missing(empty);

    private static IReadOnlyList<TCell> BestCells<TCell>(List<ScreenshotMatch> matches, Func<ScreenshotMatch, IReadOnlyList<TCell>> cells, IReadOnlyList<string> order) where TCell : class, IMatchedCell
    {
        // Keyed by name because the two views draw their rows in different orders.
        var pool = matches.SelectMany(cells).ToLookup(cell => cell.Name);
        var result = new List<TCell>();
        // A name in the order that no reading produced is skipped, so the result can be shorter
        // than the order.
        result.AddRange(order.Select(wanted => pool[wanted].OrderByDescending(cell => cell.Quality).FirstOrDefault()).Where(cell => cell is not null).Select(cell => cell!));
        return result;
    }

    private static IReadOnlyList<MatchedSkill> Union(List<ScreenshotMatch> matches)
    {
        var all = matches.SelectMany(match => match.Skills).ToList();
        // Resolved skills are deduplicated by id, the highest quality wins, and the list is sorted
        // by id.
        var distinct = all.Where(skill => skill.Resolved).GroupBy(skill => skill.SkillId)
            .Select(group => group.OrderByDescending(skill => skill.Quality).First()).OrderBy(skill => skill.SkillId).ToList();
        var known = distinct.Select(skill => ScreenshotMatcher.Normalize(skill.Name)).ToList();
        // Unresolved reads are grouped by normalized text, keeping the first read of each group. A
        // group is dropped when its text is empty or within MaxErrorRate of a resolved skill's
        // normalized name.
        var unresolved = all.Where(skill => !skill.Resolved).GroupBy(skill => ScreenshotMatcher.Normalize(skill.ReadText))
            .Where(group => group.Key.Length > 0 && !known.Any(name => ScreenshotMatcher.ErrorRate(group.Key, name) <= ScreenshotMatcher.MaxErrorRate))
            .Select(group => group.First());
        var result = new List<MatchedSkill>();
        // Resolved skills come first, followed by the unresolved reads.
        result.AddRange(distinct);
        result.AddRange(unresolved);
        return result;
    }
}

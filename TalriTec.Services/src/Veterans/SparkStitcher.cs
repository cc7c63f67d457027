/*
 * Turns rows read from one or more skill-list screenshots into spark groups matched against the
 * sparks catalogue. Stitch first merges the readings through Dedupe, which keeps the best reading
 * of each row within a column and sorts rows into reading order by row band and column. It then
 * walks the rows in that order: each Stat row closes the open group and starts a new one, and the
 * Aptitude, Unique and white rows after it attach to that group. Stat and Aptitude texts are
 * resolved against fixed key lists in Closed, while Unique and white texts are scored against the
 * catalogue in FromCatalogue.
 */
using TalriTec.Abstractions;
using TalriTec.Common.Models;

namespace TalriTec.Services.Veterans;

/// <summary>
/// Joins skill-list readings to the sparks catalogue and groups rows under
/// their carrier banner.
/// </summary>
public static class SparkStitcher
{
    /// <summary>
    /// Largest vertical gap, in ContentY units, between neighbouring readings of one column that
    /// still counts as the same row; it is also the band height used to order rows.
    /// </summary>
    private const double SameRow = 20;
    /// <summary>
    /// Nearest accepts a key only when it is within this many edits of the read text.
    /// </summary>
    private const int MaxKeyEdits = 2;
    /// <summary>
    /// Nearest also requires the runner-up key to be at least this many edits further away than the
    /// best key.
    /// </summary>
    private const int KeyMargin = 2;

    public static IReadOnlyList<MatchedSparkGroup> Stitch(
        IReadOnlyList<ScreenshotReading> readings,
        IReadOnlyList<UmaSpark> catalogue)
    {
        var rows = Dedupe(readings);
        if (rows.Count == 0) return Array.Empty<MatchedSparkGroup>();

        var groups = new List<MatchedSparkGroup>();
        MatchedSpark? blue = null;
        MatchedSpark? pink = null;
        MatchedSpark? unique = null;
        var whites = new List<MatchedSpark>();
        var started = false;
        var pendingTrainee = false;
        var trainee = false;

        // Shares state with the loop through closure. It emits the open group only if some row
        // started it, then resets the per-group state. pendingTrainee is not reset, so a Section
        // mark carries over to the next Stat row.
        void Flush()
        {
            if (started)
                groups.Add(new MatchedSparkGroup(trainee, blue, pink, unique, DedupeWhites(whites)));
            blue = pink = unique = null;
            whites = [];
            started = false;
            trainee = false;
        }

        foreach (var (row, source) in rows)
        {
            switch (row.Kind)
            {
                case "Section":
                    // Only a Section row seen before any group has begun marks the next Stat-led
                    // group as the trainee; any later Section row clears the mark.
                    pendingTrainee = groups.Count == 0 && !started;
                    continue;

                case "Stat":
                    // A Stat row always begins a new group, so reaching one closes the group built
                    // from the rows before it.
                    Flush();
                    started = true;
                    trainee = pendingTrainee;
                    pendingTrainee = false;
                    blue = Closed(row, source, LegacySparks.BlueKeys, "Stat");
                    continue;

                case "Aptitude":
                    started = true;
                    pink = Closed(row, source, LegacySparks.PinkKeys, "Aptitude");
                    continue;

                case "Unique":
                    started = true;
                    unique = FromCatalogue(row, source, catalogue, SparkKind.Unique);
                    continue;

                default:
                    started = true;
                    whites.Add(FromCatalogue(row, source, catalogue, null));
                    continue;
            }
        }

        // Emits the last group, which no later Stat row closes.
        Flush();
        return groups;
    }

    private static List<(ReadSparkRow Spark, ReadSource Source)> Dedupe(
        IReadOnlyList<ScreenshotReading> readings)
    {
        var all = new List<(ReadSparkRow Spark, ReadSource Source)>();
        for (var i = 0; i < readings.Count; i++)
            foreach (var row in readings[i].Sparks)
                all.Add((row, row.Region is null ? null! : new ReadSource(i, row.Region)));

        var result = new List<(ReadSparkRow Spark, ReadSource Source)>();
        // Section rows form their own lane, -1, so they never merge with a column's skill rows.
        foreach (var lane in all.GroupBy(entry => LaneOf(entry.Spark)))
        {
            var ordered = lane.OrderBy(entry => entry.Spark.ContentY).ToList();
            var cluster = new List<(ReadSparkRow Spark, ReadSource Source)>();
            foreach (var entry in ordered)
            {
                // Clusters chain through small gaps. Readings at 100, 115 and 130 form one cluster
                // because each gap is at most 20, although the span is 30. A reading at 155 starts
                // a new cluster.
                if (cluster.Count > 0 && entry.Spark.ContentY - cluster[^1].Spark.ContentY > SameRow)
                {
                    result.Add(BestOf(cluster));
                    cluster = [];
                }
                cluster.Add(entry);
            }
            if (cluster.Count > 0) result.Add(BestOf(cluster));
        }

        // Ordering by ContentY/20 bands lets rows with slight vertical offsets between columns
        // still sort left to right. For example, 98 and 104 both round to band 5.
        return result.OrderBy(entry => Math.Round(entry.Spark.ContentY / SameRow))
            .ThenBy(entry => entry.Spark.Column)
            .ToList();
    }

    private static int LaneOf(ReadSparkRow row) =>
        row.Kind == "Section" ? -1 : row.Column;

    private static (ReadSparkRow Spark, ReadSource Source) BestOf(
        List<(ReadSparkRow Spark, ReadSource Source)> cluster) =>
        cluster.OrderByDescending(entry => entry.Spark.StarsConfidence)
            .ThenByDescending(entry => entry.Spark.Confidence)
            .First();

    /// <summary>Blue and pink sparks are a closed set; read text is resolved
    /// to the nearest key with a decisiveness margin.</summary>
    private static MatchedSpark Closed(
        ReadSparkRow row, ReadSource source, IReadOnlyList<string> keys, string kind)
    {
        var normalized = ScreenshotMatcher.Normalize(row.Text);
        // A read text that begins with a key's label wins outright, and the first such key in list
        // order is taken. Fuzzy matching runs only when no label is a prefix.
        var key = keys.FirstOrDefault(candidate =>
            normalized.StartsWith(
                ScreenshotMatcher.Normalize(SparkLabel(candidate)), StringComparison.Ordinal))
                  ?? Nearest(normalized, keys);
        var quality = key is null
            ? MatchQuality.Missing
            : row.StarsConfidence > 0.5 ? MatchQuality.Confident : MatchQuality.Plausible;
        return new MatchedSpark(kind, 0, key ?? "", key ?? "", row.Stars, quality, row.Text, source);
    }

    private static string? Nearest(string normalized, IReadOnlyList<string> keys)
    {
        if (normalized.Length == 0) return null;
        var ranked = keys.Select(key => (Key: key,
                Edits: ScreenshotMatcher.Edits(normalized,
                    ScreenshotMatcher.Normalize(SparkLabel(key)))))
            .OrderBy(candidate => candidate.Edits)
            .ToList();
        // A best match at 1 edit with the runner-up at 3 is accepted. With the runner-up at 2, it
        // is rejected as too close to call.
        return ranked[0].Edits <= MaxKeyEdits
               && ranked[1].Edits - ranked[0].Edits >= KeyMargin
            ? ranked[0].Key
            : null;
    }

    /// <summary>
    /// Maps a key to the label shown on screen, so read text "Wit" matches the key "Wisdom" while
    /// the returned key stays "Wisdom".
    /// </summary>
    private static string SparkLabel(string key) => key switch
    {
        "Wisdom" => "Wit",
        _ => key,
    };

    private static MatchedSpark FromCatalogue(
        ReadSparkRow row, ReadSource source, IReadOnlyList<UmaSpark> catalogue, SparkKind? kind)
    {
        var name = ScreenshotMatcher.Normalize(row.Text);
        UmaSpark? best = null;
        var bestError = double.MaxValue;
        // The runner-up error starts at 1.0, so with a single candidate Clear compares the best
        // error against that cap.
        var second = 1.0;
        foreach (var spark in catalogue)
        {
            // With no kind given, only white kinds (Skill, Race, Scenario, Limited) are searched;
            // otherwise only that kind.
            if (kind is null
                    ? spark.Kind is not (SparkKind.Skill or SparkKind.Race
                          or SparkKind.Scenario or SparkKind.Limited)
                    : spark.Kind != kind)
                continue;
            var error = ScreenshotMatcher.NameErrorRate(name, spark.Name);
            // A new best demotes the old best to runner-up. For example, errors 0.4 then 0.1 leave
            // the best at 0.1 and the second at 0.4.
            if (error < bestError) { second = Math.Min(second, bestError); bestError = error; best = spark; }
            else if (error < second) second = error;
        }

        // An unmatched row keeps its read text as the name and gets group id 0, which DedupeWhites
        // handles separately.
        if (best is null || bestError > ScreenshotMatcher.MaxErrorRate)
        {
            return new MatchedSpark(kind?.ToString() ?? "White", 0, "", row.Text,
                row.Stars, MatchQuality.Missing, row.Text, source);
        }

        var quality = ScreenshotMatcher.Clear(bestError, second) && row.StarsConfidence > 0.5
            ? MatchQuality.Confident : MatchQuality.Plausible;
        return new MatchedSpark(kind?.ToString() ?? "White", best.GroupId, "",
            best.Name, row.Stars, quality, row.Text, source);
    }

    private static IReadOnlyList<MatchedSpark> DedupeWhites(List<MatchedSpark> whites)
    {
        // Resolved whites keep one entry per group id, the one with the largest MatchQuality
        // value.
        var byGroup = whites.Where(white => white.GroupId > 0)
            .GroupBy(white => white.GroupId)
            .Select(group => group.OrderByDescending(white => white.Quality).First());
        // Unresolved whites are collapsed by normalized read text, keeping the first of each. Rows
        // whose normalized text is empty are dropped.
        var unresolved = whites.Where(white => white.GroupId == 0)
            .GroupBy(white => ScreenshotMatcher.Normalize(white.ReadText))
            .Where(group => group.Key.Length > 0)
            .Select(group => group.First());
        return byGroup.Concat(unresolved).ToList();
    }
}

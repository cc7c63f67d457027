/*
 * Reads one screenshot's recognised text and scores each part against the catalogues: the
 * character card by name and title, the rating, five stats, build grades, skills, deck tiles and
 * the race record. Every result carries a MatchQuality of Confident, Plausible or Missing, plus a
 * ReadSource that ties it to the shot index and screen region. Text matching rests on Normalize,
 * which keeps lowercase ASCII letters and digits, and on a Levenshtein error rate per character.
 * Clear then turns a best score and a runner-up score into confidence. Deck tiles are matched by
 * decoded signature distance or by 64-bit hash Hamming distance, optionally limited to an id set
 * such as the one Eligible builds.
 */
using System.Globalization;
using System.Text;
using TalriTec.Abstractions;
using TalriTec.Common.Models;

namespace TalriTec.Services.Veterans;
/// <summary>Turns a screenshot reading into parsed, cross-checked roster fields.</summary>
public static class ScreenshotMatcher
{
    // A read within a quarter of its target, measured in edits per character, is a match.
    internal const double MaxErrorRate = 0.25;
    /// <summary>
    /// At or below this rate a read is confident on its own; between it and ClearErrorRate it also
    /// needs a runner-up at least ClearMargin times worse.
    /// </summary>
    private const double ConfidentErrorRate = 0.08;
    private const double ClearErrorRate = 0.15;
    private const double ClearMargin = 2.5;
    /// <summary>
    /// Stat reads inside this range are Confident; other non-zero values are only Plausible.
    /// </summary>
    private const int MinStat = 50;
    private const int MaxStat = 2000;
    // A 64-bit perceptual hash of a deck tile, compared by Hamming distance.
    private const int ConfidentHashDistance = 14;
    /// <summary>
    /// Up to 18 differing bits is still Plausible; a Confident hash match also needs the runner-up
    /// at least HashMargin bits further away.
    /// </summary>
    private const int PlausibleHashDistance = 18;
    private const int HashMargin = 4;
    // The closing circle of a skill name, and the marker confidence that settles a pick.
    private const string Circle = "○";
    private const double ConfidentMarker = 0.5;
    // A read at least this long that opens a longer name counts as that name.
    private const int MinPrefixAnchor = 12;
    /// <summary>
    /// The tail rule in NameErrorRate applies only to normalized names of at least MinTailAnchor
    /// characters with at most MaxTailJunk extra characters.
    /// </summary>
    private const int MaxTailJunk = 3;
    private const int MinTailAnchor = 4;
    /// <summary>
    /// Example: best 0.12 and second 0.30 gives 0.12 &lt;= 0.15 and 0.30 &gt;= 0.12 * 2.5, so it is
    /// clear; with second 0.25 it is not.
    /// </summary>
    internal static bool Clear(double best, double second) =>
        best <= ConfidentErrorRate || (best <= ClearErrorRate && second >= best * ClearMargin);

    /// <summary>
    /// The shot index is stamped into every ReadSource. Deck stays empty when no tile hashes are
    /// given, and eligible, when given, limits which catalogue ids a tile may match.
    /// </summary>
    public static ScreenshotMatch Match(ScreenshotReading reading, IReadOnlyList<UmaCharacterCardSummary> cards,
                                        IReadOnlyDictionary<int, UmaSkillSummary> skills, int shot = 0,
                                        IReadOnlyDictionary<int, SupportTileHash>? tiles = null,
                                        IReadOnlySet<int>? eligible = null)
    {
        // Without the modal nothing else in the reading is scored.
        if (!reading.ModalFound)
        {
            return ScreenshotMatch.NotFound;
        }
        // Stats and build each return an aggregate field plus per-cell results, so one bad cell
        // can be shown on its own.
        var (stats, statCells) = MatchStats(reading, shot);
        var (build, grades) = MatchBuild(reading, shot);
        return new ScreenshotMatch(true, reading.Clipped, MatchCard(reading, cards, shot),
            MatchRating(reading, shot), stats, build, MatchSkills(reading, skills, shot), statCells, grades)
        {
            Deck = MatchDeck(reading, tiles, shot, eligible),
            Record = MatchRecord(reading, shot),
        };
    }

    // Global supports only.
    public static IReadOnlySet<int> Eligible(IEnumerable<UmaSupportCardSummary> supports) =>
        supports.Where(support => support.IsGlobal).Select(support => support.SupportId).ToHashSet();

    // A tile without a match is reported with id 0.
    private static IReadOnlyList<MatchedDeckCard> MatchDeck(
        ScreenshotReading reading, IReadOnlyDictionary<int, SupportTileHash>? tiles, int shot,
        IReadOnlySet<int>? eligible)
    {
        // With no read tiles or no catalogue to compare against, the deck is an empty list rather
        // than a list of Missing tiles.
        if (reading.Deck.Count == 0 || tiles is null || tiles.Count == 0)
        {
            return [];
        }
        var cards = new List<MatchedDeckCard>();
        foreach (ReadSupportTile tile in reading.Deck)
        {
            // A tile with a decodable signature is matched by signature distance, otherwise by hash.
            var (id, quality, distance) = TileSignature.Decode(tile.Signature) is not null
                ? BySignature(tile, tiles, eligible)
                : ByHash(tile, tiles, eligible);
            // A Missing tile keeps its slot and quality but reports id 0. The detail text joins
            // the tile level and the distance summary, such as "s0.82/1.30" or "d9".
            cards.Add(new MatchedDeckCard(tile.Slot, quality is MatchQuality.Missing ? 0 : id,
                tile.LimitBreak, tile.Borrowed, quality,
                tile.Level + " " + distance, Source(shot, tile.Region)));
        }
        return cards;
    }

    private static (int Id, MatchQuality Quality, string Detail) BySignature(
        ReadSupportTile tile, IReadOnlyDictionary<int, SupportTileHash> tiles, IReadOnlySet<int>? eligible)
    {
        // The caller has already checked that this decodes, so the null-forgiving operator holds
        // here.
        double[] signature = TileSignature.Decode(tile.Signature)!;
        double best = double.MaxValue, second = double.MaxValue;
        var bestId = 0;
        foreach (var (id, hash) in tiles)
        {
            if (eligible is not null && !eligible.Contains(id))
            {
                continue;
            }
            double distance = TileSignature.Distance(signature, hash.Signature);
            // A negative distance is skipped, so that entry can be neither the best nor the
            // runner-up.
            if (distance < 0)
            {
                continue;
            }
            // A distance equal to the best drops into the else branch and becomes the runner-up,
            // so an exact tie fails the ratio test below.
            if (distance < best) { second = best; best = distance; bestId = id; }
            else if (distance < second) { second = distance; }
        }
        // Example: best 0.60 and second 0.90 passes 0.60 <= 0.675, so with marker confidence >=
        // 0.5 it is Confident. If every entry was skipped, best stays MaxValue, so the tile is
        // Missing with id 0.
        var quality = best <= 0.95 && best <= second * 0.75 && tile.Confidence >= ConfidentMarker
            ? MatchQuality.Confident
            : best <= 1.15 ? MatchQuality.Plausible : MatchQuality.Missing;
        return (bestId, quality, $"s{best:0.00}/{second:0.00}");
    }

    private static (int Id, MatchQuality Quality, string Detail) ByHash(
        ReadSupportTile tile, IReadOnlyDictionary<int, SupportTileHash> tiles, IReadOnlySet<int>? eligible)
    {
        // A confident match needs a margin over the runner-up as well as a small distance.
        int best = 64, second = 64, bestId = 0;
        foreach (var (id, hash) in tiles)
        {
            if (eligible is not null && !eligible.Contains(id))
            {
                continue;
            }
            int distance = HashDistance(tile.Hash, hash.Hash);
            if (distance < best) { second = best; best = distance; bestId = id; }
            else if (distance < second) { second = distance; }
        }
        // Example: best 10 and second 15 is a 5-bit margin, so Confident with enough tile
        // confidence; best 10 and second 12 is only Plausible.
        var quality = best <= ConfidentHashDistance && second - best >= HashMargin && tile.Confidence >= ConfidentMarker
            ? MatchQuality.Confident
            : best <= PlausibleHashDistance ? MatchQuality.Plausible : MatchQuality.Missing;
        return (bestId, quality, $"d{best}");
    }

    private static MatchedField<VeteranRaceRecord> MatchRecord(ScreenshotReading reading, int shot)
    {
        // Both counts must parse, or the record is Missing; Number keeps only digits, so "12
        // races" reads as 12.
        int? races = Number(reading.Races.Text), wins = Number(reading.Wins.Text);
        if (races is null || wins is null)
        {
            return MatchedField<VeteranRaceRecord>.Missing(VeteranRaceRecord.Empty);
        }
        // Confident needs 1 to 99 races and no more wins than races. The third record value is
        // always 0 here.
        var quality = races.Value is > 0 and <= 99 && wins.Value <= races.Value
            ? MatchQuality.Confident : MatchQuality.Plausible;
        return new MatchedField<VeteranRaceRecord>(new VeteranRaceRecord(races.Value, wins.Value, 0), quality,
            $"Races: {reading.Races.Text} Wins: {reading.Wins.Text}", Source(shot, reading.Races.Region));
    }

    private static int HashDistance(string left, string right)
    {
        // Hashes are hex strings. An unparsable one scores the maximum 64, which is above
        // PlausibleHashDistance, so it can only be Missing.
        if (!ulong.TryParse(left, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ulong a) ||
            !ulong.TryParse(right, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ulong b))
        {
            return 64;
        }
        // XOR leaves a set bit where the hashes differ, so the popcount is the Hamming distance.
        return System.Numerics.BitOperations.PopCount(a ^ b);
    }

    private static MatchedField<int> MatchCard(ScreenshotReading reading,
                                               IReadOnlyList<UmaCharacterCardSummary> cards, int shot)
    {
        string name = Normalize(reading.Name.Text);
        ReadSource? source = Source(shot, reading.Name.Region);
        // An empty normalized name, for example one with only symbols or non-ASCII text, cannot be
        // matched.
        if (name.Length == 0 || cards.Count == 0)
        {
            return MatchedField<int>.Missing(0);
        }
        // The name picks the character; where that character has several cards, the title picks among them.
        var scored = cards.Select(card => (Card: card, Error: ErrorRate(name, Normalize(card.Name)))).OrderBy(match => match.Error).ToList();
        (UmaCharacterCardSummary Card, double Error) best = scored[0];
        // The runner-up is the best card of a different character, because other cards of the same
        // character are not rivals. With no such card the default error of 1 is used.
        double second = scored.FirstOrDefault(match => match.Card.CharId != best.Card.CharId, (best.Card, 1)).Error;
        // The name alone decides Missing; the title never rescues a poor name read.
        if (best.Error > MaxErrorRate)
        {
            return new MatchedField<int>(0, MatchQuality.Missing, reading.Name.Text, source);
        }
        var copies = cards.Where(card => card.CharId == best.Card.CharId).ToList();
        string title = Normalize(reading.Title.Text);
        var matchedCopy = best.Card;
        double titleError = 1;
        // The title is consulted only when the character has several cards. If the title read is
        // empty there, titleError stays 1 and the result is at most Plausible.
        if (title.Length > 0 && copies.Count > 1)
        {
            var byTitle = copies.Select(card => (Card: card, Error: ErrorRate(title, Normalize(card.Title)))).OrderBy(match => match.Error).First();
            matchedCopy = byTitle.Card;
            titleError = byTitle.Error;
        }
        else if (copies.Count == 1) { titleError = 0; }
        var quality = Clear(best.Error, second) && titleError <= MaxErrorRate ? MatchQuality.Confident : MatchQuality.Plausible;
        return new MatchedField<int>(matchedCopy.CardId, quality, (reading.Name.Text + " " + reading.Title.Text).Trim(), source);
    }

    private static MatchedField<int> MatchRating(ScreenshotReading reading, int shot)
    {
        int? rating = Number(reading.Rating.Text);
        // Unparsable and zero ratings are both Missing.
        if (rating is null or 0)
        {
            return MatchedField<int>.Missing(0);
        }
        // Ratings from 100 up to VeteranRanks.TopRating are Confident; anything else non-zero is
        // Plausible.
        var quality = rating >= 100 && rating <= VeteranRanks.TopRating ? MatchQuality.Confident : MatchQuality.Plausible;
        return new MatchedField<int>(rating.Value, quality, reading.Rating.Text, Source(shot, reading.Rating.Region));
    }

    private static (MatchedField<VeteranStats>, IReadOnlyList<MatchedStat>) MatchStats(
        ScreenshotReading reading, int shot)
    {
        var cells = new List<MatchedStat>();
        // The loop runs over StatNames, not over the reads, so too few reads become Missing cells
        // and extra reads are ignored.
        for (int slot = 0; slot < ScreenshotReading.StatNames.Count; slot++)
        {
            ReadValue value = slot < reading.Stats.Count ? reading.Stats[slot] : ReadValue.Missing;
            int? number = Number(value.Text);
            // Example: "1,200" parses to 1200 and is Confident, "30" is Plausible, and "" or "0"
            // is Missing.
            MatchQuality cellQuality = number is null or 0
                ? MatchQuality.Missing
                : number is >= MinStat and <= MaxStat ? MatchQuality.Confident : MatchQuality.Plausible;
            cells.Add(new MatchedStat(ScreenshotReading.StatNames[slot], number ?? 0, cellQuality, Source(shot, value.Region)));
        }
        var raw = Join(reading.Stats);
        // One Missing cell makes the whole stats field Missing, but all cells are still returned.
        if (cells.Any(cell => cell.Quality is MatchQuality.Missing))
        {
            return (new MatchedField<VeteranStats>(VeteranStats.Empty, MatchQuality.Missing, raw),
                    cells);
        }
        // The values are taken by position in StatNames order.
        var stats = new VeteranStats(cells[0].Value, cells[1].Value, cells[2].Value, cells[3].Value, cells[4].Value);
        var quality = cells.All(cell => cell.Quality is MatchQuality.Confident) ? MatchQuality.Confident : MatchQuality.Plausible;
        return (new MatchedField<VeteranStats>(stats, quality, raw), cells);
    }

    private static (MatchedField<VeteranBuild>, IReadOnlyList<MatchedGrade>) MatchBuild(
        ScreenshotReading reading, int shot)
    {
        // If a grade name was read twice, only the first read is kept.
        var byName = reading.Grades.GroupBy(grade => grade.Name).ToDictionary(group => group.Key, group => group.First());
        var cells = new List<MatchedGrade>();
        var build = VeteranBuild.Empty;
        foreach (string name in VeteranBuild.Names)
        {
            var grade = byName.GetValueOrDefault(name);
            // A letter outside VeteranBuild.Grades counts as no grade.
            var letter = grade is not null && VeteranBuild.Grades.Contains(grade.Grade) ? grade.Grade : "";
            if (letter.Length > 0)
            {
                build = build.With(name, letter);
            }
            // The null-forgiving operator holds because a non-empty letter implies the grade was
            // found.
            var cellQuality = letter.Length == 0 ? MatchQuality.Missing
                : grade!.Confidence >= ConfidentMarker ? MatchQuality.Confident : MatchQuality.Plausible;
            cells.Add(new MatchedGrade(name, letter, cellQuality, Source(shot, grade?.Region)));
        }
        // The build is Missing only when no grade at all was read; partial builds are Plausible.
        if (cells.Count(cell => cell.Quality is not MatchQuality.Missing) == 0)
        {
            return (MatchedField<VeteranBuild>.Missing(VeteranBuild.Empty), cells);
        }
        // Cells without a letter contribute just their name, because Trim removes the trailing
        // space.
        var raw = string.Join(" ", cells.Select(cell => (cell.Name + " " + cell.Grade).Trim()));
        var quality = cells.All(cell => cell.Quality is MatchQuality.Confident) ? MatchQuality.Confident : MatchQuality.Plausible;
        return (new MatchedField<VeteranBuild>(build, quality, raw), cells);
    }

    private static IReadOnlyList<MatchedSkill> MatchSkills(ScreenshotReading reading,
                                                           IReadOnlyDictionary<int, UmaSkillSummary> skills, int shot)
    {
        var byRarity = skills.Values.GroupBy(skill => skill.Rarity).ToDictionary(group => group.Key, group => group.ToList());
        var cells = new List<MatchedSkill>();
        foreach (ReadSkillRow row in reading.Skills)
        {
            string text = StripLevel(row.Text);
            string normalized = Normalize(text);
            ReadSource? source = Source(shot, row.Region);
            // Blank rows produce no cell at all, unlike unmatched rows, which produce Missing
            // cells.
            if (normalized.Length == 0)
            {
                continue;
            }
            // The row's own rarity is tried first; the full catalogue only when that finds nothing.
            var pool = byRarity.TryGetValue(row.Rarity, out var group) ? group : skills.Values.ToList();
            var (skill, error, second) = Best(normalized, pool);
            // The full catalogue is retried only when the pool was a rarity subset; comparing
            // counts stops a second identical search.
            if (error > MaxErrorRate && pool.Count != skills.Count)
            {
                (skill, error, second) = Best(normalized, skills.Values.ToList());
            }
            // A null skill means the pool was empty.
            if (skill is null || error > MaxErrorRate)
            {
                cells.Add(new MatchedSkill(0, "", MatchQuality.Missing, text, source, row.Rarity));
                continue;
            }
            (UmaSkillSummary chosen, bool settled) = Disambiguate(skill, row.Marker, row.MarkerConfidence, row.Rarity, skills);
            // Confidence needs both a clear name match and a settled variant pick.
            var quality = Clear(error, second) && settled ? MatchQuality.Confident : MatchQuality.Plausible;
            cells.Add(new MatchedSkill(chosen.Id, chosen.Name, quality, row.Text, source, row.Rarity));
        }
        return cells;
    }

    private static (UmaSkillSummary? Skill, double Error, double Second) Best(string normalized, List<UmaSkillSummary> pool)
    {
        UmaSkillSummary? best = null;
        // The runner-up starts at 1, the worst normal error, so with no distinct rival the margin
        // rule treats the field as empty.
        double bestError = double.MaxValue, second = 1;
        foreach (UmaSkillSummary skill in pool)
        {
            double error = NameErrorRate(normalized, skill.Name);
            if (error < bestError)
            {
                // Skills whose normalized names are equal are variants of one name; they never
                // count as rivals here and are left to Disambiguate.
                if (best is not null && Normalize(best.Name) != Normalize(skill.Name))
                {
                    second = bestError;  // only a distinct skill is a rival for the clear-margin rule
                }
                bestError = error;
                best = skill;
            }
            else if (error < second && best is not null && Normalize(best.Name) != Normalize(skill.Name))
            {
                second = error;
            }
        }
        return (best, bestError, second);
    }

    /// <summary>The same-rarity variants of a matched skill, or all its variants where none share the rarity.</summary>
    public static IReadOnlyList<UmaSkillSummary> Family(UmaSkillSummary matched, int rarity,
        IReadOnlyDictionary<int, UmaSkillSummary> skills)
    {
        // Variant ids that are missing from the catalogue are dropped. The matched skill is always
        // added and duplicates by id are removed, so the family is never empty.
        var variants = matched.VariantIds.Select(id => skills.TryGetValue(id, out var variant) ? variant : null)
            .Where(variant => variant is not null).Select(variant => variant!)
            .Append(matched).DistinctBy(variant => variant.Id).ToList();
        var sameRarity = variants.Where(variant => variant.Rarity == rarity).ToList();
        return sameRarity.Count > 0 ? sameRarity : variants;
    }

    // Variants that share the matched name are told apart by the read marker, then by the closing
    // circle; a pick without a confident marker is not settled.
    private static (UmaSkillSummary Skill, bool Settled) Disambiguate(
        UmaSkillSummary matched, string marker, double markerConfidence, int rarity,
        IReadOnlyDictionary<int, UmaSkillSummary> skills)
    {
        var family = Family(matched, rarity, skills);
        // A single-member family needs no choice and is settled.
        if (family.Count <= 1)
        {
            return (family.Count == 1 ? family[0] : matched, true);
        }
        // Only variants whose names normalize the same as the match are ambiguous, since Normalize
        // drops markers such as the circle.
        var same = family.Where(variant => Normalize(variant.Name) == Normalize(matched.Name)).ToList();
        if (same.Count <= 1)
        {
            return (matched, true);
        }
        if (marker.Length > 0)
        {
            // The marker is compared against the raw name ending, because normalization would have
            // removed it.
            var byMarker = same.FirstOrDefault(variant => variant.Name.EndsWith(marker, StringComparison.Ordinal));
            if (byMarker is not null)
            {
                return (byMarker, markerConfidence >= ConfidentMarker);
            }
        }
        // With no marker hit, the circle variant is preferred and the matched skill is the
        // fallback. Either way the pick is unsettled.
        return (same.FirstOrDefault(variant => variant.Name.EndsWith(Circle, StringComparison.Ordinal)) ?? matched, false);
    }

    private static ReadSource? Source(int shot, ReadRect? region) => region is null ? null : new ReadSource(shot, region);

    // The detail read appends " Lvl N" to a skill row; the search and cross-check use the name alone.
    private static string StripLevel(string text)
    {
        // A match at index 0 is ignored, so a text that starts with " Lvl" is kept whole.
        int level = text.IndexOf(" Lvl", StringComparison.OrdinalIgnoreCase);
        return level > 0 ? text[..level] : text;
    }

    private static string Join(IReadOnlyList<ReadValue> values) => string.Join(" ", values.Select(value => value.Text));

    /// <summary>
    /// All digits are joined, so "1,234" is 1234. A text with no digits, or too many for an int,
    /// gives null.
    /// </summary>
    private static int? Number(string text) =>
        int.TryParse(new string(text.Where(char.IsDigit).ToArray()), NumberStyles.Integer, CultureInfo.InvariantCulture, out int number)
            ? number : null;

    internal static string Normalize(string text)
    {
        var builder = new StringBuilder(text.Length);
        foreach (char c in text)
        {
            // Non-ASCII characters such as "○" are dropped, so names that differ only by such
            // marks normalize equal.
            if (char.IsAsciiLetterOrDigit(c))
            {
                builder.Append(char.ToLowerInvariant(c));
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// Whether, once both are normalized, one text begins with the other: a name that was cut off
    /// or one that ran into its subtitle.
    /// </summary>
    public static bool ReadRepeatsName(string readText, string name)
    {
        // An empty normalized read is a prefix of every name, so it counts as repeating any name.
        string read = Normalize(readText), candidate = Normalize(name);
        return candidate.StartsWith(read, StringComparison.Ordinal) || read.StartsWith(candidate, StringComparison.Ordinal);
    }

    // A read that begins with the whole name and adds at most three stray characters is that name.
    internal static double NameErrorRate(string read, string name)
    {
        string candidate = Normalize(name);
        double error = ErrorRate(read, candidate);
        // Example: candidate "speedstar" and read "speedstarx1" share the full name with 2 extra
        // characters, so the error is 0.
        if (error > 0 && candidate.Length >= MinTailAnchor && read.StartsWith(candidate, StringComparison.Ordinal)
            && read.Length - candidate.Length <= MaxTailJunk)
        {
            return 0;
        }
        // A long read that opens a longer name with few edits is that name cut short.
        if (error > MaxErrorRate && read.Length >= MinPrefixAnchor && candidate.Length > read.Length)
        {
            double prefix = (double)PrefixEdits(read, candidate) / read.Length;
            if (prefix <= ConfidentErrorRate)
            {
                // The result lies between 0.15 and 0.23, so it matches but is confident only with
                // a wide runner-up margin.
                return Math.Min(MaxErrorRate, ClearErrorRate + prefix);
            }
        }
        return error;
    }
    internal static double ErrorRate(string read, string candidate)
    {
        // An empty side is the worst possible rate rather than a division by zero.
        if (read.Length == 0 || candidate.Length == 0)
        {
            return 1d;
        }
        int distance = Edits(read, candidate);
        // Edits are divided by the longer length: "abc" against "abd" is 1/3. The cap at 1 keeps
        // the rate in [0, 1].
        return Math.Min(1d, (double)distance / Math.Max(read.Length, candidate.Length));
    }

    private static int PrefixEdits(string read, string candidate)
    {
        // The final row holds the cost of turning all of read into each prefix of candidate, so
        // its minimum is the closest prefix.
        return Rows(read, candidate).Min();
    }

    internal static int Edits(string left, string right)
    {
        // The last cell of the final row is the full Levenshtein distance.
        return Rows(left, right)[^1];
    }

    private static int[] Rows(string left, string right)
    {
        // Only two rows are kept and swapped after each pass, so after the loop previous holds the
        // final row; with an empty left it is 0..n.
        var previous = new int[right.Length + 1];
        var current = new int[right.Length + 1];
        for (int j = 0; j <= right.Length; j++) { previous[j] = j; }
        for (int i = 1; i <= left.Length; i++)
        {
            current[0] = i;
            for (int j = 1; j <= right.Length; j++)
            {
                int cost = left[i - 1] == right[j - 1] ? 0 : 1;
                // Each cell takes the cheapest of insertion, deletion, or substitution, where
                // substitution is free on equal characters.
                current[j] = Math.Min(Math.Min(current[j - 1] + 1, previous[j] + 1), previous[j - 1] + cost);
            }
            (previous, current) = (current, previous);
        }
        return previous;
    }
}

using System.Text.RegularExpressions;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using TalriTec.Abstractions;
using TalriTec.Common.Models;

namespace TalriTec.Api.Services.Vision;

/// <summary>
/// Reads a veteran screenshot's details modal: identity, rating, stats, aptitude grades,
/// and whatever the open tab shows (skills, support deck with career record, or sparks).
/// </summary>
public sealed partial class VeteranScreenshotReader(ITextRecognizer recognizer) : IScreenshotReader
{
    private const double DigitMargin = 2d;
    private const float PillThreshold = 0.23529412f;

    public bool IsConfigured => recognizer is not null;

    /// <summary>Decodes and reads each upload in turn, in the order given.</summary>
    public async Task<IReadOnlyList<ScreenshotReading>> ReadAsync(IReadOnlyList<ScreenshotUpload> uploads,
        CancellationToken token)
    {
        var readings = new List<ScreenshotReading>(uploads.Count);
        foreach (var upload in uploads)
        {
            using var image = Image.Load<Rgba32>(upload.Content);
            readings.Add(await ReadAsync(image, token));
        }
        return readings;
    }

    public async Task<ScreenshotReading> ReadAsync(Image<Rgba32> image, CancellationToken token)
    {
        var modal = ModalImage.Locate(image);
        if (modal is null)
        {
            return ScreenshotReading.NotFound;
        }

        // The open tab decides which of the tab-specific panels are read.
        var tab = TabClassifier.Of(modal);
        // The career record only exists on the career info tab.
        var record = tab is not "CareerInfo" ? Task.FromResult((ReadValue.Missing, ReadValue.Missing))
            : RecordAsync(modal, token);
        var name = BannerAsync(modal, ModalLayout.Name, token);
        var umaTitle = BannerAsync(modal, ModalLayout.Title, token);
        var rating = NumberAsync(modal, DigitSpan(modal, ModalLayout.Rating), "0123456789,", token);
        var stats = StatsAsync(modal, token);
        // The collections are read only where their tab holds them.
        var skills = tab is "Skills" or ""
            ? SkillsAsync(modal, token) : Task.FromResult<IReadOnlyList<ReadSkillRow>>([]);
        var deck = tab is "CareerInfo"
            ? DeckAsync(modal, token) : Task.FromResult<IReadOnlyList<ReadSupportTile>>([]);
        var sparks = tab is "Inspiration"
            ? SparksAsync(modal, token) : Task.FromResult<IReadOnlyList<ReadSparkRow>>([]);
        var grades = Grades(modal);

        // The record read was started earlier than the other reads, and every read runs at once.
        // Awaiting here only collects its result; on any other tab it is an already completed pair
        // of Missing values.
        var (races, wins) = await record;

        var clipped = modal.Anchor.Clipped;

        return new ScreenshotReading(true, clipped, await name, await umaTitle, await rating,
            await stats, grades, await skills, modal.Window)
        {
            Tab = tab,
            Deck = await deck,
            Races = races,
            Wins = wins,
            Sparks = await sparks
        };
    }

    // Reads and cleans one cell, disposing its crop once the read is done.
    private async Task<string> ReadCellAsync(
        Image<Rgba32> region, TextRequest request, CancellationToken token)
    {
        try
        {
            return Clean(await recognizer.ReadAsync(region, request, token));
        }
        finally
        {
            region.Dispose();
        }
    }

    private async Task<ReadValue> BannerAsync(ModalImage modal, RectangleF box, CancellationToken token)
    {
        using var region = modal.Crop(box);
        if (region is null)
        {
            return ReadValue.Missing;
        }

        var text = Clean(
            await recognizer.ReadAsync(region, new TextRequest(Upscale: true) { Style = TextStyle.Banner }, token));
        // An empty banner read still returns its region, but with confidence 0.
        return new ReadValue(text, text.Length == 0 ? 0d : 0.7, modal.Region(box));
    }

    // Reads a number with the given whitelist and keeps only its digits.
    private async Task<ReadValue> NumberAsync(ModalImage modal, RectangleF box, string whitelist,
        CancellationToken token)
    {
        using var region = modal.Crop(box);
        if (region is null)
        {
            return ReadValue.Missing;
        }

        var text = await recognizer.ReadAsync(region, new TextRequest(Upscale: true, whitelist), token);
        // Everything but the digits is stripped, so a rating read as "1,234" becomes "1234". A
        // read with no digits gets confidence 0.
        var value = NonDigits().Replace(text, "");
        return new ReadValue(value, value.Length == 0 ? 0d : 0.9, modal.Region(box));
    }

    private async Task<IReadOnlyList<ReadValue>> StatsAsync(ModalImage modal, CancellationToken token)
    {
        var names = ScreenshotReading.StatNames;
        var reads = new List<Task<ReadValue>>();
        for (var index = 0; index < names.Count; index++)
        {
            var box = DigitSpan(modal, ModalLayout.StatCell(index));
            reads.Add(NumberAsync(modal, box, "0123456789", token));
        }
        return await Task.WhenAll(reads);
    }

    // Narrows a cell to the horizontal span of its dark ink. A short run touching the cell's
    // edge is taken for noise rather than a digit. Falls back to the whole cell when no ink is found.
    private static RectangleF DigitSpan(ModalImage modal, RectangleF cell)
    {
        using var crop = modal.Crop(cell);
        if (crop is null)
        {
            return cell;
        }

        var columns = new int[crop.Width];
        for (var x = 0; x < crop.Width; x++)
        {
            for (var y = 0; y < crop.Height; y++)
            {
                var pixel = crop[x, y];
                // The luma weights are the Rec. 601 ones. A column counts as ink if any of its
                // pixels falls below 0.62 brightness.
                if ((0.299 * pixel.R + 0.587 * pixel.G + 0.114 * pixel.B) / 255 < 0.62)
                {
                    columns[x]++;
                }
            }
        }

        var scale = modal.Anchor.Scale;
        // The noise width is at least 2 columns and grows with scale, so at scale 1.5 a run of 3
        // columns or fewer counts as noise.
        var minimum = Math.Max(2, 2 * scale);
        int? start = null, end = null;
        foreach (var (runStart, runEnd) in DarkRuns(columns))
        {
            // A narrow run counts as noise only when it touches the left or right edge. A thin
            // glyph inside the cell, such as a "1", is kept.
            if (runEnd - runStart + 1 <= minimum && (runStart == 0 || runEnd == columns.Length - 1))
            {
                continue;
            }
            // The span runs from the first kept run to the last kept run, so the gaps between
            // digits stay inside it.
            start ??= runStart;
            end = runEnd;
        }
        if (start is not { } from)
        {
            return cell;
        }

        // The crop's columns are in scaled pixels, so dividing by Scale maps them back to layout
        // units. Both sides get a margin of 2 and are clamped inside the cell. For example, at
        // scale 2 with ink in columns 10 to 29, the span runs from Left+3 to Left+17.
        var left = Math.Max(cell.Left, (float)(cell.Left + from / scale - DigitMargin));
        var right = Math.Min(cell.Right, (float)(cell.Left + (end!.Value + 1) / scale + DigitMargin));
        return new RectangleF(left, cell.Top, right - left, cell.Height);
    }

    private static IEnumerable<(int Start, int End)> DarkRuns(int[] columns)
    {
        int? start = null;
        // The loop goes one past the last column so that a run reaching the right edge still gets
        // closed and yielded.
        for (var x = 0; x <= columns.Length; x++)
        {
            var dark = x < columns.Length && columns[x] > 0;
            if (dark && start is null)
            {
                start = x;
            }
            else if (!dark && start is not null)
            {
                yield return (start.Value, x - 1);
                start = null;
            }
        }
    }

    // Each aptitude grade is classified from its badge's glyph.
    private static List<ReadGrade> Grades(ModalImage modal)
    {
        var grades = new List<ReadGrade>();
        foreach (var (row, names) in ModalLayout.AptitudeNames)
        {
            for (var index = 0; index < names.Length; index++)
            {
                var cell = ModalLayout.GradeBadge(row, index);
                using var region = modal.Crop(cell);
                if (region is null)
                {
                    // A badge outside the crop still adds a row, with an empty grade and no
                    // region, so every aptitude is listed.
                    grades.Add(new ReadGrade(names[index], "", "", 0, null));
                    continue;
                }

                var (value, confidence) = GradeClassifier.Of(region);
                grades.Add(new ReadGrade(names[index], value, "", confidence, modal.Region(cell)));
            }
        }
        return grades;
    }

    // Reads every skill cell's text and marker; rows whose text reads empty are dropped.
    private async Task<IReadOnlyList<ReadSkillRow>> SkillsAsync(ModalImage modal, CancellationToken token)
    {
        var pending = new List<(Task<string> Read, Func<string, ReadSkillRow> Row)>();
        foreach (var cell in SkillGrid.Cells(modal))
        {
            var band = ModalLayout.SkillText(cell.Column, cell.Centre);
            var region = modal.Crop(band);
            if (region is null)
            {
                continue;
            }

            var (marker, markerConfidence) = MarkerClassifier.Of(region, modal.Anchor.Scale);
            var where = modal.Region(band);
            // ReadCellAsync takes ownership of the crop and disposes it. The marker has to be
            // classified before this call, while the crop is still alive.
            pending.Add((ReadCellAsync(region, new TextRequest(Upscale: false), token),
                text => new ReadSkillRow(text, cell.Rarity, marker, markerConfidence,
                    Confidence: 0.8, where)));
        }

        var rows = new List<ReadSkillRow>();
        // Awaiting in the order they were queued keeps the on-screen order, even though the reads
        // run concurrently.
        foreach (var (read, row) in pending)
        {
            var text = await read;
            // Rows are dropped only when their text is empty. Their marker result is discarded
            // with them.
            if (text.Length > 0)
            {
                rows.Add(row(text));
            }
        }
        return rows;
    }

    // Reads the six support deck slots: each tile's marks and its level text.
    private async Task<IReadOnlyList<ReadSupportTile>> DeckAsync(ModalImage modal, CancellationToken token)
    {
        var pending = new List<(Task<string> Read, Func<string, ReadSupportTile> Row)>();
        for (var slot = 0; slot < Veteran.DeckSlots; slot++)
        {
            var marks = DeckTiles.Read(modal, slot);
            if (marks is null)
            {
                continue;
            }

            // When the level crop is missing, the tile is still added, with empty level text.
            var region = modal.Crop(ModalLayout.DeckLevel(slot, marks.Borrowed));
            var read = region is null ? Task.FromResult("") : ReadCellAsync(region,
                new TextRequest(Upscale: true, Whitelist: "Lvl0123456789 "), token);
            var where = modal.Region(ModalLayout.DeckTile(slot));
            // The for variable is shared across iterations and the lambda runs after the loop
            // ends. Without this copy, every tile would see slot 6.
            var tileSlot = slot;
            pending.Add((read, text => new ReadSupportTile(tileSlot, marks.Hash, marks.LimitBreak, text,
                marks.Borrowed, marks.Confidence, where) { Signature = marks.Signature }));
        }

        var tiles = new List<ReadSupportTile>();
        foreach (var (read, row) in pending)
        {
            // The tiles come back in slot order. Slots with no marks are absent, so list positions
            // need not match slot numbers.
            tiles.Add(row(await read));
        }
        return tiles;
    }

    // Races and wins are read together from the career record in one pass.
    private async Task<(ReadValue Races, ReadValue Wins)> RecordAsync(
        ModalImage modal, CancellationToken token)
    {
        using var region = modal.Crop(ModalLayout.CareerRecord);
        if (region is null)
        {
            return (ReadValue.Missing, ReadValue.Missing);
        }

        var text = await recognizer.ReadAsync(region, new TextRequest(Upscale: true, Whitelist: "RacesWin: 0123456789"), token);
        var races = RacesCount().Match(text);
        var wins = WinsCount().Match(text);
        var where = modal.Region(ModalLayout.CareerRecord);
        return (races.Success ? new ReadValue(races.Groups[1].Value, 0.9, where) : ReadValue.Missing,
            wins.Success ? new ReadValue(wins.Groups[1].Value, 0.9, where) : ReadValue.Missing);
    }

    // Reads the spark list: section banners and spark cells, in on-screen order. A stat spark in
    // the first column starts a new group.
    private async Task<IReadOnlyList<ReadSparkRow>> SparksAsync(ModalImage modal, CancellationToken token)
    {
        var (cells, sections) = SparkList.Find(modal);

        // Cells and section banners are merged by vertical position, banners first on a tie.
        var entries = cells.Select(cell => (Sort: cell.Centre, Order: cell.Column, Cell: (SparkCell?)cell))
            .Concat(sections.Select(section => (Sort: section, Order: -1, Cell: (SparkCell?)null)))
            .OrderBy(entry => Math.Round(entry.Sort)).ThenBy(entry => entry.Order)
            .ToList();

        var pending = new List<(Task<string> Read, Func<string, ReadSparkRow?> Row)>();
        var group = -1;
        var shift = SparkScrollBar.Offset(modal);
        foreach (var (sort, _, cell) in entries)
        {
            if (cell is null)
            {
                var band = ModalLayout.SparkSection(sort);
                var pill = modal.Crop(band);
                if (pill is null)
                {
                    continue;
                }
                // The banner takes the group that is current when it appears, so it belongs to the
                // group before the next stat spark. A banner before any stat spark gets -1.
                var sectionGroup = group;
                var sectionWhere = modal.Region(band);
                var sectionContentY = shift + sort - ModalLayout.SparkViewportTop;
                pending.Add((ReadCellAsync(pill, new TextRequest(Upscale: true) { Style = TextStyle.Banner, Threshold = PillThreshold },
                    token), title => new ReadSparkRow(title, "Section", 0, 0d,
                        title.Length == 0 ? 0d : 0.7, sectionGroup, 0, sectionWhere)
                    { ContentY = sectionContentY }));
                continue;
            }

            if (cell.Kind == "Stat" && cell.Column == 0)
            {
                group++;
            }

            var box = ModalLayout.SparkText(cell.Column, cell.Centre);
            var region = modal.Crop(box);
            if (region is null)
            {
                continue;
            }

            // White sparks read upscaled and trimmed; the coloured pills also need the banner
            // style and the pill threshold.
            var request = new TextRequest(Upscale: true) { Trim = true };
            if (cell.Kind != "White")
            {
                request = request with { Style = TextStyle.Banner, Threshold = PillThreshold };
            }
            var (stars, starsConfidence) = SparkList.Stars(modal, cell.Column, cell.Centre);
            // The group keeps changing as the loop goes on. The row must capture its value now,
            // because the lambda only runs after every read has been started.
            var rowGroup = group;
            var rowWhere = modal.Region(box);
            var rowContentY = shift + cell.Centre - ModalLayout.SparkViewportTop;
            // An empty white spark is dropped. An empty coloured spark is still kept, with
            // confidence 0, so its stars and position are not lost.
            pending.Add((ReadCellAsync(region, request, token), text => cell.Kind == "White" && text.Length == 0
                ? null
                : new ReadSparkRow(text, cell.Kind, stars, starsConfidence,
                    text.Length == 0 ? 0d : 0.7, rowGroup, cell.Column, rowWhere)
                { ContentY = rowContentY }));
        }

        var rows = new List<ReadSparkRow>();
        foreach (var (read, row) in pending)
        {
            var text = await read;
            var parsed = row(text);
            if (parsed is not null)
            {
                rows.Add(parsed);
            }
        }
        return rows;
    }

    // Whether any section banner in the spark list reads "History".
    public async Task<bool> HasReachedHistoryAsync(ModalImage modal, CancellationToken token)
    {
        foreach (var centre in SparkList.SectionBands(modal))
        {
            using var region = modal.Crop(ModalLayout.SparkSection(centre));
            if (region is null)
            {
                continue;
            }
            // Each banner is read one at a time, and the loop stops at the first match. Empty
            // crops are skipped.
            if (Clean(await recognizer.ReadAsync(region,
                new TextRequest(Upscale: true) { Style = TextStyle.Banner, Threshold = PillThreshold }, token))
                .Contains("History", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

    // Drops artefacts the recogniser leaves: rule and bracket glyphs, a lone trailing
    // character, and a trailing number set off by a space.
    internal static string Clean(string text)
    {
        // Line breaks are joined into single spaces first, so that the trailing patterns see one
        // line.
        var value = Whitespace().Replace(text.Replace('\n', ' '), " ").Trim();
        // Rule glyphs are replaced with a space rather than removed, so the words on either side
        // stay apart. The final pass collapses any doubled spaces.
        value = Rules().Replace(value, " ");
        // Trailing runs before TrailingDigits, so "Speed 12 a" first loses " a" and then " 12",
        // leaving "Speed". A bare "123" has no space before it and stays as it is.
        value = Trailing().Replace(value, "");
        value = TrailingDigits().Replace(value, "");
        return Whitespace().Replace(value, " ").Trim();
    }

    [GeneratedRegex(@"\s+")]
    private static partial Regex Whitespace();

    [GeneratedRegex(@"[|\[\]{}_~]")]
    private static partial Regex Rules();

    // A single stray character at the text's end, set off by a space.
    [GeneratedRegex(@"\s+(?:©|@|[a-zA-Z&,.])\s*$")]
    private static partial Regex Trailing();

    // A number at the text's end, set off by a space; a lone number has no space before it and passes.
    [GeneratedRegex(@"\s+\d+\s*$")]
    private static partial Regex TrailingDigits();

    [GeneratedRegex(@"[^0-9]")]
    private static partial Regex NonDigits();

    /// <summary>
    /// \D* skips the colon and spaces, so "Races: 24 Wins: 7" yields 24 and 7. Either value can be
    /// missing on its own.
    /// </summary>
    [GeneratedRegex(@"Races\D*(\d+)")]
    private static partial Regex RacesCount();

    [GeneratedRegex(@"Wins\D*(\d+)")]
    private static partial Regex WinsCount();
}

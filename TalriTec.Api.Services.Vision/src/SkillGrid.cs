/*
 * Finds skill tiles in the two list columns by scanning each pixel row of the skill viewport and
 * classing it as pale list background, a rarity-coloured tile, or neither. The tile rows found
 * between two background rows form one cell: its centre is the midpoint of its first and last tile
 * rows, and Winner votes its rarity. Cells from both columns whose centres chain within 6 pixels
 * are merged into one row with their mean centre. The result is ordered by rounded centre, then
 * column.
 */
namespace TalriTec.Api.Services.Vision;

/// <summary>
/// Finds the rows of the two-column skill learning list and the rarity each row's background shows.
/// </summary>
public static class SkillGrid
{
    /// <summary>
    /// Entries are checked in order, so the first one within both tolerances decides the rarity.
    /// </summary>
    private static readonly (int Rarity, double Hue, double Saturation)[] Backgrounds =
    [
        (1, 240, 0.11),
        (2, 42, 0.75),
        (5, 292, 0.23)
    ];

    private const double HueTolerance = 22;
    private const double SaturationTolerance = 0.22;
    /// <summary>
    /// Pixels darker than this never match a rarity.
    /// </summary>
    private const double MinimumValue = 0.6;
    private const double GapMaxSaturation = 0.045;
    private const double GapMinValue = 0.88;
    /// <summary>
    /// Samples are taken every 8 pixels across the column's scan span.
    /// </summary>
    private const int ScanStep = 8;
    /// <summary>
    /// Cells spanning fewer rows than this between first and last tile row are discarded.
    /// </summary>
    private const int MinTileSpan = 16;

    public static IReadOnlyList<SkillCell> Cells(ModalImage modal)
    {
        var cells = new List<SkillCell>();
        foreach (var column in new[] { 0, 1 })
        {
            double? firstTileRow = null;
            var lastTileRow = 0;
            var rarities = new List<int>();

            // Close runs at every background row and again after the loop, so a tile reaching the
            // viewport bottom is still emitted.
            void Close()
            {
                // For tile rows 100..130 the span is 30, which is at least 16, so the centre is
                // 115.
                if (firstTileRow is double top && lastTileRow - top >= MinTileSpan)
                {
                    cells.Add(new SkillCell(column, (top + lastTileRow) / 2, Winner(rarities)));
                }
                firstTileRow = null;
                rarities = [];
            }

            for (var y = ModalLayout.SkillViewportTop; y < ModalLayout.SkillViewportBottom; y++)
            {
                if (IsListBackground(modal, column, y))
                {
                    Close();
                    continue;
                }
                var rarity = RarityAt(modal, column, y);
                // Rows that are neither background nor tile leave the open cell as it is.
                if (rarity is not int found) continue;
                firstTileRow ??= y;
                lastTileRow = (int)y;
                rarities.Add(found);
            }
            Close();
        }

        // After merging, the cells of one row share a centre, so sorting by rounded centre then
        // column orders them left to right.
        return [.. Rows(cells).OrderBy(cell => Math.Round(cell.Centre)).ThenBy(cell => cell.Column)];
    }

    /// <summary>
    /// Cells whose centres lie within a few pixels of each other form one row and share the mean centre.
    /// </summary>
    private static List<SkillCell> Rows(List<SkillCell> cells)
    {
        var rows = new List<SkillCell>();
        foreach (var group in cells.OrderBy(cell => cell.Centre).GroupAdjacent())
        {
            var centre = group.Average(cell => cell.Centre);
            rows.AddRange(group.Select(cell => cell with { Centre = centre }));
        }
        return rows;
    }

    private static IEnumerable<List<SkillCell>> GroupAdjacent(this IEnumerable<SkillCell> ordered)
    {
        var current = new List<SkillCell>();
        foreach (var cell in ordered)
        {
            // The gap is measured to the last cell in the group, so 100, 105, 110 all join one
            // group.
            if (current.Count > 0 && cell.Centre - current[^1].Centre > 6)
            {
                yield return current;
                current = [];
            }
            current.Add(cell);
        }
        if (current.Count > 0) yield return current;
    }

    private static bool IsListBackground(ModalImage modal, int column, double y)
    {
        var (scanLeft, scanRight) = ModalLayout.SkillScan(column);
        var total = 0;
        var pale = 0;
        for (double x = scanLeft; x < scanRight; x += ScanStep)
        {
            // Samples outside the image are skipped and not counted.
            if (modal.At(x, y) is not { } pixel) continue;
            total++;
            var hsv = Hsv.Of(pixel);
            if (hsv.Saturation <= GapMaxSaturation && hsv.Value >= GapMinValue) pale++;
        }
        // At least 70% of the in-image samples must be pale.
        return total > 0 && pale >= total * 0.7;
    }

    private static int? RarityAt(ModalImage modal, int column, double y)
    {
        var (scanLeft, scanRight) = ModalLayout.SkillScan(column);
        var scanned = 0;
        var seen = new List<int>();
        for (double x = scanLeft; x < scanRight; x += ScanStep)
        {
            // Off-image samples are counted before the null check, so they count against the 45%
            // threshold.
            scanned++;
            if (modal.At(x, y) is not { } pixel) continue;
            if (RarityOf(Hsv.Of(pixel)) is int rarity) seen.Add(rarity);
        }
        // With 20 samples, at least 9 must match a rarity.
        return seen.Count < scanned * 0.45 ? null : Winner(seen);
    }

    /// <summary>
    /// Rarity 5 wins once it holds at least three samples and a fifth of them; otherwise the most
    /// frequent rarity wins.
    /// </summary>
    private static int Winner(List<int> seen)
    {
        var gold = seen.Count(rarity => rarity == 5);
        // With 10 samples, 3 gold are enough (max(3, 2)); with 30 samples, 6 are needed.
        if (gold >= Math.Max(3, seen.Count * 0.2)) return 5;
        // On a tie, the rarity seen first wins, since grouping keeps first-seen order and the sort
        // is stable.
        return seen.GroupBy(rarity => rarity).OrderByDescending(group => group.Count()).First().Key;
    }

    private static int? RarityOf(Hsv hsv)
    {
        // The value check runs before any hue comparison.
        if (hsv.Value < MinimumValue) return null;
        foreach (var (rarity, hue, saturation) in Backgrounds)
        {
            if (hsv.HueDistance(hue) <= HueTolerance && Math.Abs(hsv.Saturation - saturation) <= SaturationTolerance)
            {
                return rarity;
            }
        }
        return null;
    }
}

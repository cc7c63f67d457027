using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using TalriTec.Common.Models;

namespace TalriTec.Api.Services.Vision;

/// <summary>
/// A frame that holds the modal, with the anchor that places modal-relative coordinates in it.
/// </summary>
public sealed class ModalImage
{
    public ModalImage(Image<Rgba32> image, ModalAnchor anchor)
    {
        Image = image;
        Anchor = anchor;
    }

    public Image<Rgba32> Image { get; }

    public ModalAnchor Anchor { get; }

    /// <summary>
    /// Finds the modal in the frame so every later measurement is relative to its anchor instead of
    /// absolute screen pixels; null when no modal is found.
    /// </summary>
    public static ModalImage? Locate(Image<Rgba32> image)
    {
        // Locate returns null rather than a ModalImage with a default anchor, so every later read
        // can assume a real anchor.
        if (ModalAnchor.Find(image) is { } anchor)
        {
            return new ModalImage(image, anchor);
        }

        return null;
    }

    /// <summary>
    /// The anchor's card as fractions of the frame.
    /// </summary>
    public ReadRect Window
    {
        get
        {
            // The card is already in frame pixels, so it needs no scaling, only the division into
            // fractions.
            var (x, y, width, height) = Anchor.Card;
            return Fraction(x, y, width, height);
        }
    }

    /// <summary>
    /// Modal units are scaled by the anchor, then offset by its top-left, then divided by the frame
    /// size, so the result is independent of the screenshot's resolution.
    /// </summary>
    public ReadRect Region(RectangleF box) =>
        Fraction(Anchor.Left + box.Left * Anchor.Scale, Anchor.Top + box.Top * Anchor.Scale,
            box.Width * Anchor.Scale, box.Height * Anchor.Scale);

    private ReadRect Fraction(double left, double top, double width, double height) =>
        new(left / Image.Width, top / Image.Height, width / Image.Width, height / Image.Height);

    /// <summary>
    /// Inverse of Region's mapping: a frame fraction back to modal units. With a 1920-wide frame,
    /// Left 300 and Scale 2, fraction 0.5 gives (960 - 300) / 2 = 330.
    /// </summary>
    public double ModalX(double fraction) => (fraction * Image.Width - Anchor.Left) / Anchor.Scale;

    public double ModalY(double fraction) => (fraction * Image.Height - Anchor.Top) / Anchor.Scale;

    public Rgba32? At(double x, double y)
    {
        // Truncation toward zero before adding the anchor offset, so a negative modal coordinate
        // within one scaled pixel of the edge lands on the anchor column rather than outside;
        // anything past the frame returns null instead of throwing.
        int left = Anchor.Left + (int)(x * Anchor.Scale);
        int top = Anchor.Top + (int)(y * Anchor.Scale);
        if (left < 0 || left >= Image.Width || top < 0 || top >= Image.Height)
        {
            return null;
        }

        return Image[left, top];
    }

    /// <summary>
    /// Crops a modal-relative box out of the frame, clamped to it, or returns null when less than
    /// two pixels of it remain.
    /// </summary>
    public Image<Rgba32>? Crop(RectangleF box)
    {
        int left = Anchor.Left + (int)(box.Left * Anchor.Scale);
        int top = Anchor.Top + (int)(box.Top * Anchor.Scale);
        int right = Anchor.Left + (int)(box.Right * Anchor.Scale);
        int bottom = Anchor.Top + (int)(box.Bottom * Anchor.Scale);
        // Clamping to the frame lets a box that hangs off the screenshot still yield its visible
        // part; a box wholly outside collapses to zero width and falls to the null below.
        left = Math.Clamp(left, 0, Image.Width);
        top = Math.Clamp(top, 0, Image.Height);
        right = Math.Clamp(right, 0, Image.Width);
        bottom = Math.Clamp(bottom, 0, Image.Height);
        // Fewer than two pixels on either side is treated as nothing to read, so callers never get
        // a one-pixel strip or an empty image to pass on.
        if (right - left < 2 || bottom - top < 2)
        {
            return null;
        }

        // Clone leaves the frame untouched, so the same ModalImage can be cropped many times; the
        // caller owns and disposes the returned image.
        return Image.Clone(context => context.Crop(new Rectangle(left, top, right - left, bottom - top)));
    }
}

/// <summary>
/// The modal is a designed card: every column, row and diamond sits at a fixed coordinate inside
/// its 508x710 window.
/// </summary>
public static class ModalLayout
{
    private const double HeaderTextRight = 420d;

    public const double SkillRowPitch = 49.6;

    public const double SkillViewportTop = 350d;

    public const double SkillViewportBottom = 700d;

    public const double SkillRowHeight = 36d;

    // The stat strip: five cells from a left margin.
    private const double StatStripLeft = 15d;
    private const double StatCellWidth = 87d;
    // ...and the chip that holds a grade letter in the cell's left part.
    private const double StatBadgeWidth = 36d;

    /// <summary>The stat's number, to the right of its grade chip. Index 0-4 runs Spd Sta Pow Guts Wit.</summary>
    public static RectangleF StatCell(int index) => Box(
        StatStripLeft + index * StatCellWidth + StatBadgeWidth,
        172, StatStripLeft + (index + 1) * StatCellWidth - 2, 198);

    // Aptitude pills: up to four cells × three rows, each cell 77px wide. Coordinates in the
    // 508x710 modal window.
    public static readonly IReadOnlyDictionary<string, double> AptitudeRows = new Dictionary<string, double>
    {
        ["Track"] = 228, ["Distance"] = 255, ["Style"] = 281, // row centre lines
    };

    public static readonly IReadOnlyDictionary<string, string[]> AptitudeNames = new Dictionary<string, string[]>
    {
        ["Track"] = ["Turf", "Dirt"],
        ["Distance"] = ["Sprint", "Mile", "Medium", "Long"],
        ["Style"] = ["Front", "Pace", "Late", "End"],
    };

    // Left/right edges of the four aptitude pill cells.
    private static readonly double[] PillLeft = [109, 194, 278, 362];
    private static readonly double[] PillRight = [186, 271, 355, 439];

    /// <summary>The letter's own box near the pill's right edge. Cell <paramref name="index"/> is 0-3.</summary>
    public static RectangleF GradeBadge(string row, int index)
    {
        var centre = AptitudeRows[row];
        // For cell 0 the letter box runs from x 165 to 180, with y 219 to 237 on the Track row.
        var right = PillRight[index] - 6; // grade letter sits just inside the pill's right edge
        return Box(right - 15, centre - 9, right, centre + 9);
    }

    /// <summary>Card header: the banner line and the character name beneath it.</summary>
    public static readonly RectangleF Title = Box(243, 25, HeaderTextRight, 47);
    public static readonly RectangleF Name = Box(243, 42, HeaderTextRight, 71);
    public static readonly RectangleF Rating = Box(40, 122, 130, 148);

    // The modal's text columns, modal-relative. The name column starts past the embedded icon, so
    // the box starts right of it. Left/right spans.
    private static readonly double[] SkillTextLeft = [46, 269];
    private static readonly double[] SkillTextRight = [214, 437];

    /// <summary>The row's text box, 18px either side of its centre line.</summary>
    public static RectangleF SkillText(int column, double centre) => Box(
        SkillTextLeft[column], centre - 18, SkillTextRight[column], centre + 18);

    // Diamond detection column span, distinct from text span.
    private static readonly double[] SkillScanLeft = [60, 283];
    private static readonly double[] SkillScanRight = [210, 433];

    /// <summary>The span the diamond scan uses for a column, a little narrower than the text box.</summary>
    public static (double Left, double Right) SkillScan(int column) => (SkillScanLeft[column], SkillScanRight[column]);

    // Deck tiles: slot N's left edge sits at x = 19.3 + 73.5 * N, top at y = 369.6.
    private const double DeckTileLeft = 19.3;
    private const double DeckTilePitch = 73.5;
    private const double DeckTileTop = 369.6;
    public const double DeckTileWidth = 62.2;
    /// <summary>
    /// The tile height is kept to full precision because the friends band and the mark rows are
    /// derived from it; rounding it would shift those rows.
    /// </summary>
    public const double DeckTileHeight = 82.85234375;

    /// <summary>The share of the tile's height that the hash sample covers.</summary>
    public const double DeckHashFraction = 0.7;

    /// <summary>
    /// A slot's level and mark row as a fraction of the tile height; a borrowed tile holds it
    /// higher up.
    /// </summary>
    private const double DeckMarkRow = 0.900;
    /// <summary>
    /// A borrowed tile's row sits at 369.6 + 82.85 × 0.775 ≈ 433.8, against ≈ 444.2 for an own
    /// tile.
    /// </summary>
    private const double DeckMarkRowBorrowed = 0.775;

    /// <summary>The whole tile of a slot.</summary>
    public static RectangleF DeckTile(int slot) => Box(
        DeckTileLeft + slot * DeckTilePitch, DeckTileTop,
        DeckTileLeft + slot * DeckTilePitch + DeckTileWidth, DeckTileTop + DeckTileHeight);

    /// <summary>The slot's own mark row.</summary>
    public static double DeckMarkY(bool borrowed) => DeckTileTop + DeckTileHeight * (borrowed ? DeckMarkRowBorrowed : DeckMarkRow);

    /// <summary>
    /// The slot's own level pill, centred on the mark row.
    /// </summary>
    public static RectangleF DeckLevel(int slot, bool borrowed)
    {
        var row = DeckMarkY(borrowed);
        var left = DeckTileLeft + slot * DeckTilePitch;
        // The pill spans 27.6 to 60.8 inside the tile, 17 units tall around the mark row, so it
        // stays within the 62.2-wide tile.
        return Box(left + 27.6, row - 8.5, left + 60.8, row + 8.5);
    }

    /// <summary>The friend band near the tile's bottom.</summary>
    public static RectangleF DeckFriendsBand(int slot) => Box(
        DeckTileLeft + slot * DeckTilePitch + 8, 442.5100625, DeckTileLeft + slot * DeckTilePitch + DeckTileWidth - 8,
        450.795296875);

    /// <summary>The upper part of the tile that the hash is taken from.</summary>
    public static RectangleF DeckHash(int slot) => Box(
        DeckTileLeft + slot * DeckTilePitch, DeckTileTop,
        DeckTileLeft + slot * DeckTilePitch + DeckTileWidth, DeckTileTop + DeckTileHeight * DeckHashFraction);

    /// <summary>Four diamond offsets.</summary>
    public static readonly double[] DeckDiamondOffsets = [5.5, 12.4, 19.4, 26.3];

    // Career record band, value only.
    public static readonly RectangleF CareerRecord = Box(125, 672, 330, 697);

    // Spark rows: two column spans, a 39.3px row pitch and a 340-700 viewport.
    private static readonly double[] SparkTileLeft = [86.4, 272.2];
    private static readonly double[] SparkTileRight = [265.3, 450.8];
    public const double SparkRowPitch = 39.3;
    public const double SparkViewportTop = 340;
    public const double SparkViewportBottom = 700;
    public const double SparkTileHeight = 21;
    public const double SparkGapX = 268.7;
    public const double SparkStarDrop = 16.6;
    /// <summary>
    /// Offsets are centred on zero, so the middle star sits on the row centre and the others one
    /// drop above and below.
    /// </summary>
    public static readonly double[] SparkStarOffsets = [-SparkStarDrop, 0, SparkStarDrop];

    public static (double Left, double Right) SparkSpan(int column) => (SparkTileLeft[column], SparkTileRight[column]);

    public static double SparkColumnMiddle(int column) => (SparkTileLeft[column] + SparkTileRight[column]) / 2;

    /// <summary>
    /// The text box starts 21.6 right of the tile's left edge and sits 12 above to 8 below the
    /// centre.
    /// </summary>
    public static RectangleF SparkText(int column, double centre) => Box(
        SparkTileLeft[column] + 21.6, centre - 12, SparkTileRight[column] - 3, centre + 8);

    public static RectangleF SparkSection(double centre) => Box(12, centre - 10, 230, centre + 10);

    /// <summary>
    /// Box takes edges, but RectangleF takes a size, so width and height are computed here; callers
    /// must pass right ≥ left and bottom ≥ top.
    /// </summary>
    private static RectangleF Box(double left, double top, double right, double bottom) =>
        new((float)left, (float)top, (float)(right - left), (float)(bottom - top));
}

public sealed class OnnxOptions
{
    public string ModelPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Models", "latin_PP-OCRv5_rec_mobile_infer.onnx");
    public int Threads { get; set; } = 1;
    /// <summary>
    /// Left at zero unless it is configured.
    /// </summary>
    public int Concurrency { get; set; }
}

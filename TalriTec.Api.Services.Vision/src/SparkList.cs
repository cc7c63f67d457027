using SixLabors.ImageSharp.PixelFormats;

namespace TalriTec.Api.Services.Vision;

/// <summary>One spark chip: its column (0 or 1), centre line in modal units, and kind.</summary>
public sealed record SparkCell(int Column, double Centre, string Kind);

/// <summary>
/// Finds the Inspiration tab's spark chips and section banners. A chip's kind is its colour:
/// blue "Stat", pink "Aptitude", green "Unique", white "White"; it is told from the chip's left
/// end, which holds no text. Banners are slate bars on the list's left.
/// </summary>
public static class SparkList
{
    public static readonly IReadOnlyDictionary<string, Rgba32> Chips = new Dictionary<string, Rgba32>
    {
        ["Stat"] = new(52, 120, 220), ["Aptitude"] = new(232, 88, 150), ["Unique"] = new(70, 170, 90),
        ["White"] = new(255, 255, 255),
    };

    public static readonly Rgba32 Banner = new(88, 96, 112);
    public static readonly Rgba32 LitStar = new(250, 190, 30);

    /// <summary>The chip's left end, in modal units from its edge, that is sampled for its kind.</summary>
    private const double KindLeft = 3, KindRight = 18;

    public static (IReadOnlyList<SparkCell> Cells, IReadOnlyList<double> Sections) Find(ModalImage modal)
    {
        var cells = new List<SparkCell>();
        foreach (var column in new[] { 0, 1 })
        {
            var (left, _) = ModalLayout.SparkSpan(column);
            foreach (var (kind, centre) in Runs(modal, left + KindLeft, left + KindRight, KindOf,
                ModalLayout.SparkTileHeight * 0.8))
            {
                cells.Add(new SparkCell(column, centre, kind));
            }
        }
        return (cells, SectionBands(modal).ToList());
    }

    public static IEnumerable<double> SectionBands(ModalImage modal) =>
        Runs(modal, 14, 38, pixel => Near(pixel, Banner) ? "Section" : null, 14).Select(run => run.Centre);

    /// <summary>
    /// The lit stars under a chip: three, one drop apart about the column's middle and one drop
    /// below the chip's centre. The confidence is the share of stars that read as lit or unlit.
    /// </summary>
    public static (int Stars, double Confidence) Stars(ModalImage modal, int column, double centre)
    {
        int lit = 0, known = 0;
        foreach (var offset in ModalLayout.SparkStarOffsets)
        {
            var x = ModalLayout.SparkColumnMiddle(column) + offset;
            if (modal.At(x, centre + ModalLayout.SparkStarDrop) is not { } pixel) continue;
            var hsv = Hsv.Of(pixel);
            if (hsv.Saturation >= 0.5 && hsv.Value >= 0.6 && hsv.HueDistance(43) <= 15)
            {
                lit++;
                known++;
            }
            else if (hsv.Saturation < 0.2)
            {
                known++;
            }
        }
        return (lit, (double)known / ModalLayout.SparkStarOffsets.Length);
    }

    // Runs of rows in the list's viewport whose samples between left and right all take one kind,
    // at least minimum units tall, as (kind, centre line).
    private static IEnumerable<(string Kind, double Centre)> Runs(ModalImage modal, double left, double right,
        Func<Rgba32, string?> kindOf, double minimum)
    {
        string? current = null;
        double top = 0;
        for (var y = ModalLayout.SparkViewportTop; y <= ModalLayout.SparkViewportBottom; y += 0.5)
        {
            string? kind = null;
            for (var x = left; x <= right; x += 3)
            {
                var sample = modal.At(x, y) is { } pixel ? kindOf(pixel) : null;
                if (sample is null || (kind is not null && sample != kind))
                {
                    kind = null;
                    break;
                }
                kind = sample;
            }
            if (kind == current) continue;
            if (current is not null && y - top >= minimum)
            {
                yield return (current, (top + y - 0.5) / 2);
            }
            current = kind;
            top = y;
        }
    }

    private static string? KindOf(Rgba32 pixel) =>
        Chips.FirstOrDefault(chip => Near(pixel, chip.Value)).Key;

    private static bool Near(Rgba32 pixel, Rgba32 colour) =>
        Math.Abs(pixel.R - colour.R) + Math.Abs(pixel.G - colour.G) + Math.Abs(pixel.B - colour.B) <= 30;
}

/// <summary>
/// The spark list's scroll bar on the card's right: a pale track over the viewport and a grey thumb
/// whose height is the viewport's share of the list and whose top is the scroll position's.
/// </summary>
public static class SparkScrollBar
{
    /// <summary>The bar's centre line, in modal units.</summary>
    public const double X = 473;

    public static readonly Rgba32 Track = new(222, 224, 230);
    public static readonly Rgba32 Thumb = new(150, 156, 168);

    /// <summary>How far, in modal units, the list is scrolled; 0 when no thumb shows.</summary>
    public static double Offset(ModalImage modal)
    {
        double? top = null, bottom = null;
        for (var y = ModalLayout.SparkViewportTop; y < ModalLayout.SparkViewportBottom; y += 0.5)
        {
            if (modal.At(X, y) is not { } pixel) continue;
            var hsv = Hsv.Of(pixel);
            if (hsv.Saturation < 0.2 && hsv.Value < 0.75)
            {
                top ??= y;
                bottom = y + 0.5;
            }
        }
        if (top is not double start || bottom is not double end)
        {
            return 0;
        }
        var viewport = ModalLayout.SparkViewportBottom - ModalLayout.SparkViewportTop;
        return (start - ModalLayout.SparkViewportTop) * viewport / (end - start);
    }
}

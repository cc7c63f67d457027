using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace TalriTec.Api.Services.Vision;

/// <summary>
/// Where the details modal's card sits in a frame: its top-left in frame pixels and the scale from
/// modal units (<see cref="ModalLayout"/>) to pixels. The card is found by its header band, a
/// solid green bar across its full width.
/// </summary>
public sealed record ModalAnchor(int Left, int Top, double Scale, bool Clipped)
{
    /// <summary>The card's size in modal units; its content runs down to the record band at y 697.</summary>
    public const double CardWidth = 508;
    public const double CardHeight = 710;
    public const double HeaderHeight = 16;

    /// <summary>The header band's colour, also the colour of the open tab.</summary>
    public static readonly Rgba32 Header = new(122, 184, 42);

    // The band must span at least this many pixels to be taken for the card's header.
    private const int MinBandWidth = 200;

    /// <summary>The card in frame pixels; it may reach past the frame when clipped.</summary>
    public Rectangle Card => new(Left, Top, (int)Math.Round(CardWidth * Scale), (int)Math.Round(CardHeight * Scale));

    public static ModalAnchor? Find(Image<Rgba32> image)
    {
        for (var y = 0; y < image.Height; y++)
        {
            var (start, length) = LongestRun(image, y);
            if (length < MinBandWidth)
            {
                continue;
            }
            // The band is a few rows deep; a single green line is not a header.
            var (_, below) = LongestRun(image, Math.Min(y + 3, image.Height - 1));
            if (Math.Abs(below - length) > 2)
            {
                continue;
            }

            var scale = length / CardWidth;
            // A band that touches a side or the top may be cut, and a card taller than what is left
            // of the frame is cut at the bottom.
            var clipped = start == 0 || start + length == image.Width || y == 0
                || y + CardHeight * scale > image.Height + 1;
            return new ModalAnchor(start, y, scale, clipped);
        }
        return null;
    }

    private static (int Start, int Length) LongestRun(Image<Rgba32> image, int y)
    {
        int bestStart = 0, best = 0, start = -1;
        for (var x = 0; x <= image.Width; x++)
        {
            if (x < image.Width && IsHeader(image[x, y]))
            {
                if (start < 0) start = x;
                continue;
            }
            if (start >= 0 && x - start > best)
            {
                bestStart = start;
                best = x - start;
            }
            start = -1;
        }
        return (bestStart, best);
    }

    /// <summary>Whether a pixel has the header green, which also fills the open tab.</summary>
    internal static bool IsHeader(Rgba32 pixel)
    {
        var hsv = Hsv.Of(pixel);
        return hsv.Saturation >= 0.5 && hsv.Value >= 0.5 && hsv.HueDistance(86) <= 12;
    }
}

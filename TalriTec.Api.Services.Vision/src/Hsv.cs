/*
 * Converts pixels to hue, saturation and value so the classifiers can match colours by hue angle
 * and tell grey from coloured ink.
 */
using SixLabors.ImageSharp.PixelFormats;

namespace TalriTec.Api.Services.Vision;

/// <summary>A pixel as hue (degrees), saturation and value (both 0..1).</summary>
public readonly record struct Hsv(double Hue, double Saturation, double Value)
{
    public static Hsv Of(Rgba32 pixel)
    {
        double r = pixel.R / 255d, g = pixel.G / 255d, b = pixel.B / 255d;
        var max = Math.Max(r, Math.Max(g, b));
        var delta = max - Math.Min(r, Math.Min(g, b));
        // Grey pixels (delta 0) get hue 0; otherwise the largest channel picks the sector, e.g.
        // pure green gives 60 × (0 + 2) = 120.
        var hue = delta == 0 ? 0
            : max == r ? 60 * ((g - b) / delta)
            : max == g ? 60 * ((b - r) / delta + 2)
            : 60 * ((r - g) / delta + 4);
        return new Hsv(hue < 0 ? hue + 360 : hue, max == 0 ? 0 : delta / max, max);
    }

    /// <summary>The distance round the colour wheel, 0..180.</summary>
    public double HueDistance(double hueDeg)
    {
        var distance = Math.Abs(Hue - hueDeg) % 360;
        return distance > 180 ? 360 - distance : distance;
    }
}

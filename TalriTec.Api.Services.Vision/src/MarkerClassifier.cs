using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace TalriTec.Api.Services.Vision;

/// <summary>
/// Tells the mark at the right end of a skill row by its colour: a blue ○ or a red ◎; "" when the
/// row has none.
/// </summary>
public static class MarkerClassifier
{
    /// <summary>The marks' hues.</summary>
    public static readonly IReadOnlyDictionary<string, double> Hues = new Dictionary<string, double>
    {
        ["○"] = 210, ["◎"] = 355,
    };

    /// <summary>The width, in modal units, of the strip at the row's right end that holds the mark.</summary>
    public const double StripWidth = 30;

    public static (string? Marker, double Confidence) Of(Image<Rgba32> region, double scale)
    {
        var votes = Hues.Keys.ToDictionary(marker => marker, _ => 0);
        var left = Math.Max(0, region.Width - (int)(StripWidth * scale));
        for (var y = 0; y < region.Height; y++)
        {
            for (var x = left; x < region.Width; x++)
            {
                var hsv = Hsv.Of(region[x, y]);
                if (hsv.Saturation < 0.5 || hsv.Value < 0.35) continue;
                foreach (var (marker, hue) in Hues)
                {
                    if (hsv.HueDistance(hue) <= 20) votes[marker]++;
                }
            }
        }

        // A mark covers a few dozen pixels at scale 1; fewer is a stray edge.
        var (winner, count) = votes.MaxBy(entry => entry.Value);
        if (count < 12 * scale * scale)
        {
            return ("", 0d);
        }
        return (winner, (double)count / votes.Values.Sum());
    }
}

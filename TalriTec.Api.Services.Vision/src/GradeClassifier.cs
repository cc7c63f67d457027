using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace TalriTec.Api.Services.Vision;

/// <summary>
/// Tells an aptitude grade from its letter badge: each letter has its own colour (S gold, A
/// orange, B pink, C green, D cyan, E violet, F blue, G grey), so the letter's hue decides it.
/// </summary>
public static class GradeClassifier
{
    /// <summary>The letters' hues; G is drawn grey and has none.</summary>
    public static readonly IReadOnlyDictionary<string, double> Hues = new Dictionary<string, double>
    {
        ["S"] = 50, ["A"] = 15, ["B"] = 330, ["C"] = 110, ["D"] = 185, ["E"] = 275, ["F"] = 230,
    };

    public static (string Grade, double Confidence) Of(Image<Rgba32> region)
    {
        var votes = Hues.Keys.ToDictionary(grade => grade, _ => 0);
        int inked = 0, grey = 0;
        for (var y = 0; y < region.Height; y++)
        {
            for (var x = 0; x < region.Width; x++)
            {
                var hsv = Hsv.Of(region[x, y]);
                if (hsv.Saturation >= 0.4 && hsv.Value >= 0.3)
                {
                    inked++;
                    var nearest = Hues.MinBy(entry => hsv.HueDistance(entry.Value));
                    if (hsv.HueDistance(nearest.Value) <= 15) votes[nearest.Key]++;
                }
                else if (hsv.Saturation < 0.15 && hsv.Value < 0.65)
                {
                    grey++;
                }
            }
        }

        // Too few coloured pixels to be a letter: a grey letter is G, else nothing was found.
        var area = region.Width * region.Height;
        if (inked < area * 0.04)
        {
            return grey >= area * 0.04 ? ("G", 0.8) : ("", 0d);
        }
        var (winner, count) = votes.MaxBy(entry => entry.Value);
        return (winner, (double)count / inked);
    }
}

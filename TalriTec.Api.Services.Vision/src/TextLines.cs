using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace TalriTec.Api.Services.Vision;

/// <summary>
/// Finds the lines of text in a region, top to bottom, so the recogniser reads one line at a time.
/// </summary>
public static class TextLines
{
    private const float DefaultThreshold = 0.3f;
    private const int MinLineHeight = 3;
    private const int MaxGap = 3;

    public static List<Rectangle> Find(Image<Rgba32> region, TextRequest request)
    {
        var threshold = request.Threshold ?? DefaultThreshold;
        var luma = new float[region.Width, region.Height];
        var all = new List<float>(region.Width * region.Height);
        for (var y = 0; y < region.Height; y++)
        {
            for (var x = 0; x < region.Width; x++)
            {
                var pixel = region[x, y];
                luma[x, y] = (0.299f * pixel.R + 0.587f * pixel.G + 0.114f * pixel.B) / 255f;
                all.Add(luma[x, y]);
            }
        }
        // The ground is the region's median brightness; a banner's text may stand off it either way.
        all.Sort();
        var ground = all[all.Count / 2];
        bool Ink(int x, int y) => request.Style == TextStyle.Banner
            ? Math.Abs(luma[x, y] - ground) > threshold
            : ground - luma[x, y] > threshold;

        // A row inked almost edge to edge is a rule or a pill's border, not text.
        var rule = new bool[region.Height];
        var lines = new List<Rectangle>();
        int? top = null;
        var bottom = 0;
        for (var y = 0; y <= region.Height; y++)
        {
            var count = 0;
            for (var x = 0; y < region.Height && x < region.Width; x++)
            {
                if (Ink(x, y)) count++;
            }
            var isRule = count >= region.Width * 0.9;
            if (y < region.Height) rule[y] = isRule;
            if (count > 0 && !isRule)
            {
                top ??= y;
                bottom = y + 1;
                continue;
            }
            // A gap of up to three rows (above an i's dot) stays inside the line.
            if (top is not int start || (y - bottom < MaxGap && y < region.Height)) continue;
            if (bottom - start >= MinLineHeight)
            {
                lines.Add(Line(region, start, bottom, request, Ink, rule));
            }
            top = null;
        }
        return lines;
    }

    // The line's box hugs its ink, with a margin that is wider for small (upscaled) text so the
    // model sees some ground around the glyphs; the margin stops short of a rule, which the model
    // would read as a dash. Trimmed, only the widest cluster of ink is kept, so a stray mark set
    // off by more than the line's height is left out.
    private static Rectangle Line(Image<Rgba32> region, int top, int bottom, TextRequest request,
        Func<int, int, bool> ink, bool[] rule)
    {
        var clusters = new List<(int Left, int Right)>();
        for (var x = 0; x < region.Width; x++)
        {
            var inked = false;
            for (var y = top; y < bottom && !inked; y++) inked = ink(x, y);
            if (!inked) continue;
            if (clusters.Count > 0 && x - clusters[^1].Right <= bottom - top)
            {
                clusters[^1] = (clusters[^1].Left, x + 1);
            }
            else
            {
                clusters.Add((x, x + 1));
            }
        }
        var (left, right) = request.Trim
            ? clusters.MaxBy(cluster => cluster.Right - cluster.Left)
            : (clusters[0].Left, clusters[^1].Right);
        var margin = request.Upscale ? (bottom - top) / 2 : 2;
        for (var step = 0; step < margin && top > 0 && !rule[top - 1]; step++) top--;
        for (var step = 0; step < margin && bottom < region.Height && !rule[bottom]; step++) bottom++;
        var box = Rectangle.FromLTRB(left - margin, top, right + margin, bottom);
        return Rectangle.Intersect(box, new Rectangle(0, 0, region.Width, region.Height));
    }
}

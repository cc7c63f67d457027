using System.Globalization;
using TalriTec.Common.Models;

namespace TalriTec.Services.Veterans;

/// <summary>
/// Frames the regions of an uploaded screenshot over that screenshot, so a guess can be
/// judged against the pixels it was taken from.
///
/// The regions come out of <see cref="ScreenshotReading"/> in recorded-window units, which
/// are the units the image is shown in, so the whole conversion is dividing by the window:
/// once for position and once for size.
/// </summary>
public static class ScreenshotFraming
{
    /// <summary>
    /// Re-expresses a region as fractions of the recorded window, which is how the image
    /// is laid out. A degenerate window is returned unconverted rather than divided by
    /// zero.
    /// </summary>
    public static ReadRect Within(ReadRect region, ReadRect window)
    {
        // A null window or a zero or negative width or height leaves the region in source units,
        // so the percentages that follow are not fractions of the image.
        if (window is null || window.Width <= 0 || window.Height <= 0)
        {
            return region;
        }

        // Example: window at (100, 50) sized 400×800, region at (200, 250) sized 40×80, gives
        // 0.25, 0.25, 0.1, 0.1.
        return new ReadRect(
            (region.X - window.X) / window.Width,
            (region.Y - window.Y) / window.Height,
            region.Width / window.Width,
            region.Height / window.Height);
    }

    /// <summary>
    /// Every box a reading points at, as positioned-overlay styles. The window is left out:
    /// it is the outline of the image itself rather than a thing that was read out of it.
    /// </summary>
    public static IReadOnlyList<string> Boxes(ScreenshotReading reading)
    {
        // Name, title and rating come first, then stats, grades and skills; regions that were not
        // found are dropped rather than drawn.
        var regions = new[] { reading.Name.Region, reading.Title.Region, reading.Rating.Region }
            .Concat(reading.Stats.Select(stat => stat.Region))
            .Concat(reading.Grades.Select(grade => grade.Region))
            .Concat(reading.Skills.Select(skill => skill.Region))
            .Where(region => region is not null);

        return [.. regions.Select(region => Style(region, reading.Window))];
    }

    /// <summary>
    /// One absolutely-positioned box, in percentages so it survives the image being shown
    /// at any size.
    /// </summary>
    public static string Style(ReadRect region, ReadRect window)
    {
        var framed = Within(region, window);

        // Invariant culture keeps the decimal point a dot, since a comma would break the style.
        return string.Create(CultureInfo.InvariantCulture,
            $"left:{framed.X * 100:F2}%;top:{framed.Y * 100:F2}%;width:{framed.Width * 100:F2}%;height:{framed.Height * 100:F2}%");
    }
}

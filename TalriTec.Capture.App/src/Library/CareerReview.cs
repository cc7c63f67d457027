using System.Collections.Concurrent;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using TalriTec.Services.Veterans;

namespace TalriTec.Capture.Library;

/// <summary>A captured career opened for checking: its review and the frames it was read from.</summary>
public sealed class CareerReview(CapturedCareer career, ScreenshotReview review, CareerShots shots)
{
    public CapturedCareer Career { get; } = career;
    public ScreenshotReview Review { get; } = review;
    public CareerShots Shots { get; } = shots;
}

/// <summary>
/// The frames of one career, by their index in readings.json, decoded on demand and kept while the
/// career is open. Read from the pool and the UI thread alike.
/// </summary>
public sealed class CareerShots(string folder, IReadOnlyList<string> files)
{
    private readonly ConcurrentDictionary<int, Lazy<Image<Rgba32>?>> frames = new();

    /// <summary>Decodes the frames these sources lie on, side by side.</summary>
    public void Prewarm(IEnumerable<ReadSource> sources) =>
        Parallel.ForEach(sources.Select(source => source.Shot).Distinct(), shot => Frame(shot));

    /// <summary>The source's region of its frame as PNG, or null when the frame or the region is not there.</summary>
    public byte[]? Crop(ReadSource source)
    {
        if (Frame(source.Shot) is not { } frame)
        {
            return null;
        }

        // Regions are fractions of the frame.
        var region = source.Region;
        var left = Math.Clamp((int)Math.Round(region.X * frame.Width), 0, frame.Width);
        var top = Math.Clamp((int)Math.Round(region.Y * frame.Height), 0, frame.Height);
        var right = Math.Clamp((int)Math.Round((region.X + region.Width) * frame.Width), left, frame.Width);
        var bottom = Math.Clamp((int)Math.Round((region.Y + region.Height) * frame.Height), top, frame.Height);
        if (right == left || bottom == top)
        {
            return null;
        }

        using var cut = frame.Clone(image => image.Crop(new Rectangle(left, top, right - left, bottom - top)));
        using var png = new MemoryStream();
        cut.SaveAsPng(png);
        return png.ToArray();
    }

    private Image<Rgba32>? Frame(int shot) => frames.GetOrAdd(shot, index => new Lazy<Image<Rgba32>?>(() =>
    {
        var path = index >= 0 && index < files.Count ? Path.Combine(folder, files[index]) : "";
        try
        {
            return File.Exists(path) ? Image.Load<Rgba32>(path) : null;
        }
        catch (Exception error) when (error is IOException or UnknownImageFormatException or InvalidImageContentException)
        {
            return null;
        }
    })).Value;
}

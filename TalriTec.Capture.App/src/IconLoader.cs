using Avalonia.Media.Imaging;
using TalriTec.Services.Veterans;

namespace TalriTec.Capture.App;

/// <summary>
/// Decodes small icons for display. The cache delivers each icon as a file path. Decoding is done once per icon;
/// a later request for the same icon reuses the bitmap rather than decoding again.
/// </summary>
public sealed class IconLoader(ImageCache cache)
{
    private const int Width = 48;
    private readonly Dictionary<string, Bitmap> loaded = [];
    private readonly Dictionary<string, Task<Bitmap?>> pending = [];

    /// <summary>The icon as a ready-to-display image, or null while it is still being fetched.</summary>
    public Bitmap? Ready(ReviewIcon icon) => loaded.GetValueOrDefault(Key(icon));

    public Task<Bitmap?> LoadAsync(ReviewIcon icon) => LoadAsync(Key(icon), Width, token => cache.PathAsync(icon, token));

    /// <summary>An icon shipped with the application.</summary>
    public Task<Bitmap?> LoadAssetAsync(string path, int width = Width) => LoadAsync($"{path}@{width}", width, token => cache.AssetAsync(path, token));

    private static string Key(ReviewIcon icon) => $"{icon.Kind}-{icon.Id}";

    private Task<Bitmap?> LoadAsync(string key, int width, Func<CancellationToken, Task<string?>> locate)
    {
        if (loaded.TryGetValue(key, out var bitmap))
        {
            return Task.FromResult<Bitmap?>(bitmap);
        }

        if (pending.TryGetValue(key, out var task))
        {
            return task;
        }

        // A fetch that ended at once has already left pending; only one still running is kept.
        task = FetchAsync(key, width, locate);
        if (!task.IsCompleted)
        {
            pending[key] = task;
        }

        return task;
    }

    private async Task<Bitmap?> FetchAsync(string key, int width, Func<CancellationToken, Task<string?>> locate)
    {
        try
        {
            var bitmap = await Decode(width, locate);
            if (bitmap is not null)
            {
                loaded[key] = bitmap;
            }

            return bitmap;
        }
        finally
        {
            pending.Remove(key);
        }
    }

    private static async Task<Bitmap?> Decode(int width, Func<CancellationToken, Task<string?>> locate)
    {
        var path = await locate(CancellationToken.None);
        if (path is null)
        {
            return null;
        }

        try
        {
            await using var file = File.OpenRead(path);
            return Bitmap.DecodeToWidth(file, width, BitmapInterpolationMode.HighQuality);
        }
        catch (Exception error) when (error is IOException or ArgumentException)
        {
            return null;
        }
    }
}

using System.Collections.Concurrent;
using TalriTec.Common;
using TalriTec.Data.Support;
using TalriTec.Services;
using TalriTec.Services.Veterans;

namespace TalriTec.Capture.Library;

/// <summary>
/// Icons and art from the site, fetched once by their site path and kept on disk. The site's
/// address is <see cref="SiteBrand.Url"/> unless the TALRITEC_SITE_URL environment variable names
/// another. A path that cannot be had answers null, and is not asked for again.
/// </summary>
public sealed class ImageCache(string directory) : IDisposable
{
    public const string SiteVariable = "TALRITEC_SITE_URL";

    private const string ImagesApi = "api/v1/images/";

    // Site-relative, so they resolve against the site's address.
    private static readonly ImageProvider Urls = new(new ApiOptions());
    private static readonly DataPaths Shipped = new();

    private readonly HttpClient http = new() { BaseAddress = Site(), Timeout = TimeSpan.FromSeconds(15) };
    private readonly CancellationTokenSource closing = new();
    private readonly ConcurrentDictionary<string, Task<string?>> located = new();

    public static string DefaultDirectory { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TeioStep Capture", "images");

    /// <summary>A card icon, a skill icon by its icon id, or a support thumb, at the site's image URLs.</summary>
    public Task<string?> PathAsync(ReviewIcon icon, CancellationToken token) => AssetAsync(icon.Kind switch
    {
        ReviewIconKind.Card => Urls.CharacterIconUrl(icon.Id),
        ReviewIconKind.Skill => Urls.SkillIconUrl(icon.Id),
        _ => Urls.SupportCardThumbnailUrl(icon.Id),
    }, token);

    /// <summary>The local file for a site path: a copy shipped in Images, one fetched before, or one fetched now.</summary>
    public Task<string?> AssetAsync(string sitePath, CancellationToken token) => located.GetOrAdd(sitePath.TrimStart('/'), LocateAsync);

    public void Dispose()
    {
        closing.Cancel();
        http.Dispose();
    }

    private static Uri Site()
    {
        var url = Environment.GetEnvironmentVariable(SiteVariable) is { Length: > 0 } named ? named : SiteBrand.Url;
        return new Uri(url.EndsWith('/') ? url : url + "/");
    }

    private async Task<string?> LocateAsync(string sitePath)
    {
        var shipped = sitePath.StartsWith(ImagesApi)
            ? Path.Combine(Shipped.ImagesDirectory, sitePath[ImagesApi.Length..])
            : "";
        var kept = Path.Combine(directory, sitePath);
        if (File.Exists(shipped))
        {
            return shipped;
        }

        if (File.Exists(kept))
        {
            return kept;
        }

        try
        {
            using var response = await http.GetAsync(sitePath, closing.Token);
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            var bytes = await response.Content.ReadAsByteArrayAsync(closing.Token);
            Directory.CreateDirectory(Path.GetDirectoryName(kept)!);
            await File.WriteAllBytesAsync(kept, bytes);
            return kept;
        }
        catch (Exception error) when (error is HttpRequestException or OperationCanceledException or IOException or UnauthorizedAccessException)
        {
            return null;
        }
    }
}

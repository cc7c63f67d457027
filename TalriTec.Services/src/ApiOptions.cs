namespace TalriTec.Services;

/// <summary>Where the site's API lives; image URLs are composed under it.</summary>
public sealed class ApiOptions
{
    /// <summary>Base URL without a trailing slash, for example "https://example.org"; empty gives site-relative paths.</summary>
    public string BaseUrl { get; set; } = "";
}

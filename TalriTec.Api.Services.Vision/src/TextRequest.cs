namespace TalriTec.Api.Services.Vision;

/// <summary>
/// How a region's text is to be found and read: <see cref="Upscale"/> for small text that needs a
/// wider margin around each line, <see cref="Whitelist"/> for the characters kept after decoding.
/// </summary>
public sealed record TextRequest(bool Upscale, string Whitelist = "")
{
    /// <summary>Dark text on a light ground, or a banner whose text may be lighter than its ground.</summary>
    public TextStyle Style { get; init; } = TextStyle.DarkOnLight;

    /// <summary>How far (0..1 of brightness) ink must stand off the ground; null uses the default.</summary>
    public float? Threshold { get; init; }

    /// <summary>Keep only the widest cluster of each line's ink, leaving out stray marks beside it.</summary>
    public bool Trim { get; init; }
}

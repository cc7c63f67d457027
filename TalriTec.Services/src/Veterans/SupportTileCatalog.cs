using TalriTec.Data.Support;

namespace TalriTec.Services.Veterans;

/// <summary>One known support tile and its art's average hash.</summary>
public sealed class SupportTileHash
{
    public int Id { get; set; }
    public string Hash { get; set; } = "";
    public string Signature { get; set; } = "";
}

/// <summary>
/// Known support tiles, keyed by support id, with each one's average hash.
/// </summary>
public sealed class SupportTileCatalog
{
    private readonly Lazy<IReadOnlyDictionary<int, SupportTileHash>> tiles;

    public SupportTileCatalog(StaticDataFiles staticFiles)
    {
        // Loading waits for first use and happens once. A missing file yields an empty catalogue;
        // duplicate ids make ToDictionary throw.
        tiles = new Lazy<IReadOnlyDictionary<int, SupportTileHash>>(() =>
            (staticFiles.Load<List<SupportTileHash>>("support-card-hashes.json")
             ?? new List<SupportTileHash>()).ToDictionary(entry => entry.Id));
    }

    public IReadOnlyDictionary<int, SupportTileHash> Tiles => tiles.Value;
}

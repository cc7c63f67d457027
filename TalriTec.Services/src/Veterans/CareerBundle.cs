/*
 * Records describing a veteran bundle and its readings manifest, each with a fixed file name.
 * LineageOf collects parent records that the careers reference but the bundle does not already
 * contain.
 */
using TalriTec.Abstractions;

namespace TalriTec.Services.Veterans;

public record CareerManifest(
    int ContractVersion,
    IReadOnlyList<CareerManifestShot> Shots)
{
    public const string FileName = "readings.json";
}

public record BundleCareer(
    Veteran Record,
    DateTimeOffset CapturedAt,
    int Doubtful,
    int Unread,
    string? Shots = null)
{
    /// <summary>
    /// Settled only when both counts are zero.
    /// </summary>
    public bool IsSettled => Doubtful == 0 && Unread == 0;
}

public record VeteranBundle(
    int Version,
    int ContractVersion,
    DatasetStamp? Dataset,
    DateTimeOffset CreatedAt,
    IReadOnlyList<BundleCareer> Careers,
    IReadOnlyList<Veteran> Lineage)
{
    public const int CurrentVersion = 2;
    public const string FileName = "bundle.json";

    public static IReadOnlyList<Veteran> LineageOf(
        IEnumerable<Veteran> careers,
        Func<string, Veteran?> find)
    {
        // Ordinal set of shipped ids, so parents already inside the bundle are not added again.
        var shipped = careers.Select(career => career.Id).ToHashSet(StringComparer.Ordinal);
        // Empty ids are skipped and duplicates are collapsed before lookup, so find runs once per
        // distinct id and unresolved ids are dropped. Example: careers A(parents B, C) and
        // B(parents C, "") look up only C.
        return [.. careers
            .SelectMany(career => career.ParentIds)
            .Where(id => id.Length > 0 && !shipped.Contains(id))
            .Distinct(StringComparer.Ordinal)
            .Select(find)
            .Where(parent => parent is not null)
            .Select(parent => parent!)];
    }
}

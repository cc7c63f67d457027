using System.IO.Compression;
using System.Text.Json;
using TalriTec.Abstractions;
using TalriTec.Common;
using TalriTec.Common.Models;

namespace TalriTec.Services.Veterans;

/// <summary>
/// Opens a capture bundle and serves back what it contains, without unzipping the parts it does not need.
/// </summary>
/// <remarks>
/// Three things are checked about a bundle before it is believed. <c>content</c> has to be readable as a zip,
/// since the zip's index sits at the end of the file. The version is checked the moment the manifest is read,
/// since a stale zip of this shape would otherwise deserialise without complaint and answer "no such thing" to
/// everything, which is worse. And an entry too large to be an honest JSON file, or an honest PNG, is refused
/// before its bytes arrive, since a zip does not promise the size it will inflate to.
/// </remarks>
public sealed class VeteranBundleReader : IDisposable
{
    /// <summary>Enough for any manifest and any single screenshot this gets; nothing honest comes near it.</summary>
    private const long MaxEntryBytes = 32L * 1024 * 1024;

    private readonly ZipArchive archive;

    private VeteranBundleReader(ZipArchive archive, VeteranBundle bundle)
    {
        this.archive = archive;
        Bundle = bundle;
    }

    public VeteranBundle Bundle { get; }

    public static VeteranBundleReader Open(Stream content)
    {
        // The archive is kept open for the reader's lifetime so entries are inflated only when
        // asked for; the catch below disposes it whenever construction fails, since no reader then
        // exists to own it.
        var archive = new ZipArchive(content, ZipArchiveMode.Read);
        try
        {
            var entry = archive.GetEntry(VeteranBundle.FileName)
                        ?? throw new VeteranBundleVersionException(
                            "This zip holds no bundle manifest, so it did not come from the capture app.");
            // The manifest goes through the same size cap as any entry, so an oversized manifest
            // comes back null and is refused here.
            var bundle = Read<VeteranBundle>(entry)
                         ?? throw new VeteranBundleVersionException("The bundle manifest could not be read.");
            if (bundle.Version != VeteranBundle.CurrentVersion)
            {
                throw new VeteranBundleVersionException(
                    $"This bundle is version {bundle.Version} and this site reads version {VeteranBundle.CurrentVersion}. " +
                    "Update whichever of the two is older.");
            }

            // A bundle from a newer capture would deserialise - the field it gained is simply absent here - and
            // would then be matched against a document built under a rule it does not know about, with every
            // screenshot reading as a miss. Refuse it the same way a version mismatch is refused, rather than
            // answering wrongly and quietly.
            if (bundle.ContractVersion > ScreenshotContract.Version)
            {
                throw new VeteranBundleVersionException(
                    $"This bundle was read by a screenshot reader of version {bundle.ContractVersion} " +
                    $"and this site expects {ScreenshotContract.Version}. Update the site.");
            }

            return new VeteranBundleReader(archive, bundle);
        }
        catch
        {
            archive.Dispose();
            throw;
        }
    }

    /// <summary>True when the bundle was taken from the same data this site is running. Readings never are; ids are.</summary>
    public bool MatchesDataset(DatasetStamp mine) => Bundle.Dataset == mine;

    /// <summary>Every screenshot a career produced, in the order it was taken. Outside a career: none.</summary>
    public IReadOnlyList<ScreenshotReading> ReadingsOf(BundleCareer career) =>
        [.. Manifest(career)?.Shots.Select(shot => shot.Reading) ?? []];

    /// <summary>The file each of those readings was taken from, in the same order.</summary>
    public IReadOnlyList<string> FilesOf(BundleCareer career) =>
        [.. Manifest(career)?.Shots.Select(shot => shot.File) ?? []];

    /// <summary>The PNG for one screenshot, or none.</summary>
    public byte[]? FrameOf(BundleCareer career, string file)
    {
        // The career's Shots value is the folder prefix inside the zip; a career without one has
        // no screenshots, so every lookup answers null rather than probing the root.
        if (career.Shots is null || archive.GetEntry(career.Shots + "/" + file) is not { } entry)
        {
            return null;
        }

        return Bytes(entry);
    }

    private CareerManifest? Manifest(BundleCareer career)
    {
        if (career.Shots is null ||
            archive.GetEntry(career.Shots + "/" + CareerManifest.FileName) is not { } entry)
        {
            return null;
        }

        return Read<CareerManifest>(entry);
    }

    private static T? Read<T>(ZipArchiveEntry entry)
    {
        var bytes = Bytes(entry);

        // Null rather than failing: an entry too large to be honest reads as absent, and nothing on the page
        // asks for it until a tap is made, so there is no reason for one bad entry to turn into a crash report.
        return bytes is null ? default : JsonSerializer.Deserialize<T>(bytes, UmaJson.Options);
    }

    private static byte[]? Bytes(ZipArchiveEntry entry)
    {
        // The declared length is checked first to skip an obviously oversized entry cheaply, but
        // it comes from the zip's own headers, so the loop below counts real bytes as well.
        if (entry.Length > MaxEntryBytes)
        {
            return null;
        }

        using var stream = entry.Open();
        using var buffer = new MemoryStream();
        // Reads in 80 KB chunks so at most one chunk past the cap is ever held before giving up.
        var chunk = new byte[81920];
        int read;
        while ((read = stream.Read(chunk)) > 0)
        {
            // Stops as soon as the running total would exceed 32 MB, so an entry that inflates
            // past its declared size still returns null instead of filling memory.
            if (buffer.Length + read > MaxEntryBytes)
            {
                return null;
            }

            buffer.Write(chunk, 0, read);
        }

        // ToArray copies the buffer; the returned array is independent of the disposed stream.
        return buffer.ToArray();
    }

    public void Dispose() => archive.Dispose();
}

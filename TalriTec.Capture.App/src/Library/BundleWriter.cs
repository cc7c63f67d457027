/*
 * Packs captured careers into a zip. Every career with a stored veteran record gets an entry in
 * bundle.json. Unsettled careers also ship their manifest and the frames still on disk, under
 * careers/{id}. bundle.json is written last, after the loop, so its lineage covers every shipped
 * record.
 */
using System.IO.Compression;
using System.Text.Json;
using TalriTec.Common;
using TalriTec.Common.Models;
using TalriTec.Services.Veterans;

namespace TalriTec.Capture.Library;

/// <summary>Writes captured careers as the zip bundle the site's VeteranBundleReader opens.</summary>
public static class BundleWriter
{
    /// <summary>
    /// Writes bundle.json with the careers' records and the lineage they name, and for each career
    /// still to check its readings.json and frames. Returns how many went with their frames.
    /// </summary>
    public static async Task<int> WriteAsync(string zip, CaptureLibrary library, IReadOnlyList<CapturedCareer> careers,
        DatasetStamp stamp, CancellationToken token)
    {
        // The archive is disposed before the file stream, in reverse declaration order, so the
        // zip's central directory is flushed into the file before it closes.
        await using var file = File.Create(zip);
        using var archive = new ZipArchive(file, ZipArchiveMode.Create);
        List<BundleCareer> shipped = [];
        foreach (var career in careers)
        {
            // A career with no stored record is left out of the bundle entirely, frames included.
            if (library.Records.Find(career.VeteranId) is not { } record)
            {
                continue;
            }

            var folder = library.PathOf(career);
            // Settled careers ship without frames, and their Shots path stays null, which is what
            // the returned count tests.
            var manifest = career.IsSettled ? null : await CaptureLibrary.ManifestAsync(folder);
            var shots = manifest is null ? null : "careers/" + career.VeteranId;
            if (manifest is not null)
            {
                await AddAsync(archive, shots + "/" + CareerManifest.FileName, JsonSerializer.SerializeToUtf8Bytes(manifest, UmaJson.Options), token);
                // Shots listed in the manifest but missing from the folder are skipped instead of
                // failing the write.
                foreach (var shot in manifest.Shots.Where(shot => File.Exists(Path.Combine(folder, shot.File))))
                {
                    await AddAsync(archive, shots + "/" + shot.File, await File.ReadAllBytesAsync(Path.Combine(folder, shot.File), token), token);
                }
            }

            shipped.Add(new BundleCareer(record, career.CapturedAt, career.Doubtful, career.Unread, shots));
        }

        var bundle = new VeteranBundle(VeteranBundle.CurrentVersion, ScreenshotContract.Version, stamp, DateTimeOffset.UtcNow,
            shipped, VeteranBundle.LineageOf(shipped.Select(career => career.Record), library.Records.Find));
        await AddAsync(archive, VeteranBundle.FileName, JsonSerializer.SerializeToUtf8Bytes(bundle, UmaJson.Options), token);
        return shipped.Count(career => career.Shots is not null);
    }

    private static async Task AddAsync(ZipArchive archive, string name, byte[] bytes, CancellationToken token)
    {
        await using var entry = archive.CreateEntry(name).Open();
        await entry.WriteAsync(bytes, token);
    }
}

using System.Text.Json;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using TalriTec.Abstractions;
using TalriTec.Api.Services.Vision;
using TalriTec.Common;
using TalriTec.Common.Models;
using TalriTec.Services.Veterans;

namespace TalriTec.Capture.Library;

/// <summary>
/// The captured careers: each a folder under the output folder holding its frames and readings.json,
/// listed in careers.json there, with its veteran record kept in <see cref="Records"/>. Changes are made
/// one at a time; <see cref="Captured"/> is a snapshot that the UI may read while they run.
/// </summary>
public sealed class CaptureLibrary(string root, VeteranState records, CareerResolver resolver, Func<VeteranScreenshotReader> reader)
{
    private const string IndexFile = "careers.json";

    private readonly SemaphoreSlim changing = new(1, 1);
    private IReadOnlyList<CapturedCareer> captured = [];
    private bool loaded;

    public VeteranState Records { get; } = records;

    /// <summary>The output folder the library was opened in, where its careers' folders go.</summary>
    public string Root => root;

    public IReadOnlyList<CapturedCareer> Captured => captured;

    /// <summary>Loads the game data, the records and the career index.</summary>
    public async Task LoadAsync()
    {
        if (loaded)
        {
            return;
        }

        await resolver.LoadAsync();
        await Records.EnsureLoadedAsync();
        var index = Path.Combine(root, IndexFile);
        try
        {
            captured = File.Exists(index)
                ? JsonSerializer.Deserialize<List<CapturedCareer>>(await File.ReadAllTextAsync(index), UmaJson.Options) ?? []
                : [];
        }
        catch (JsonException error)
        {
            throw new InvalidOperationException($"The career list {index} cannot be read: {error.Message}", error);
        }

        loaded = true;
    }

    /// <summary>The stored career with this key, if any.</summary>
    public CapturedCareer? Find(CareerKey key) => captured.FirstOrDefault(career => career.Key == key);

    /// <summary>Reads one frame.</summary>
    public Task<ScreenshotReading> ReadAsync(Image<Rgba32> image, CancellationToken token) => reader().ReadAsync(image, token);

    /// <summary>
    /// Stores a captured career: writes its readings.json into its folder, matches the readings and
    /// files the record. A career already stored under the same key is replaced, keeping its id.
    /// </summary>
    public async Task<CapturedCareer> AddAsync(string directory, CareerManifest manifest, CancellationToken token)
    {
        Directory.CreateDirectory(directory);
        await File.WriteAllTextAsync(Path.Combine(directory, CareerManifest.FileName),
            JsonSerializer.Serialize(manifest, UmaJson.Options), token);
        var readings = Readings(manifest);
        var key = CareerKey.Of(readings.FirstOrDefault(reading => reading.ModalFound) ?? ScreenshotReading.NotFound);
        var folder = Path.GetRelativePath(root, Path.GetFullPath(directory));

        await changing.WaitAsync(token);
        try
        {
            var known = Find(key);
            var id = known?.VeteranId ?? NewId();
            if (known is not null && known.Folder != folder)
            {
                DeleteFolder(known);
            }

            var review = resolver.Resolve(readings);
            var replaced = Records.Find(id);
            await StoreAsync(Fresh(id), review);
            await DropUnusedLineageAsync(replaced);
            var career = new CapturedCareer(id, key, folder, DateTimeOffset.UtcNow, review.CheckCount, review.UnreadCount);
            Save([.. captured.Where(other => other.VeteranId != id), career]);
            return career;
        }
        finally
        {
            changing.Release();
        }
    }

    /// <summary>The career's review from its readings, or null when its folder or readings are gone.</summary>
    public async Task<CareerReview?> OpenAsync(CapturedCareer career)
    {
        var folder = PathOf(career);
        var manifest = await ManifestAsync(folder);
        return manifest is null
            ? null
            : new CareerReview(career, resolver.Resolve(Readings(manifest)), new CareerShots(folder, [.. manifest.Shots.Select(shot => shot.File)]));
    }

    /// <summary>Files what the review now says as the career's record, and its counts.</summary>
    public async Task ReviseAsync(CareerReview opened)
    {
        await changing.WaitAsync();
        try
        {
            await RefileAsync(opened.Career.VeteranId, opened.Review);
        }
        finally
        {
            changing.Release();
        }
    }

    /// <summary>
    /// Reads every career's frames again. A career whose readings come out different is matched and
    /// filed anew. Without the OCR model the stored readings stand. Returns how many changed.
    /// </summary>
    public async Task<int> RereadAsync(IProgress<int> progress)
    {
        VeteranScreenshotReader? ocr;
        try
        {
            ocr = reader();
        }
        catch (Exception error) when (error is IOException or InvalidOperationException)
        {
            ocr = null;
        }

        var changed = 0;
        var done = 0;
        foreach (var career in captured)
        {
            if (ocr is not null && await RereadAsync(career, ocr))
            {
                changed++;
            }

            progress.Report(++done);
        }

        return changed;
    }

    /// <summary>Drops the career and its record (and the lineage records only it used); with deleteShots, its folder too.</summary>
    public async Task ForgetAsync(CapturedCareer career, bool deleteShots)
    {
        await changing.WaitAsync();
        try
        {
            Save([.. captured.Where(other => other.VeteranId != career.VeteranId)]);
            var record = Records.Find(career.VeteranId);
            await Records.DeleteAsync(career.VeteranId);
            await DropUnusedLineageAsync(record);

            if (deleteShots)
            {
                DeleteFolder(career);
            }
        }
        finally
        {
            changing.Release();
        }
    }

    internal string PathOf(CapturedCareer career) => Path.GetFullPath(career.Folder, root);

    internal static async Task<CareerManifest?> ManifestAsync(string folder)
    {
        var path = Path.Combine(folder, CareerManifest.FileName);
        try
        {
            return File.Exists(path) ? JsonSerializer.Deserialize<CareerManifest>(await File.ReadAllTextAsync(path), UmaJson.Options) : null;
        }
        catch (Exception error) when (error is IOException or JsonException)
        {
            return null;
        }
    }

    private async Task<bool> RereadAsync(CapturedCareer career, VeteranScreenshotReader ocr)
    {
        var folder = PathOf(career);
        if (await ManifestAsync(folder) is not { } manifest)
        {
            return false;
        }

        List<CareerManifestShot> shots = [];
        foreach (var shot in manifest.Shots)
        {
            shots.Add(await ReadAsync(Path.Combine(folder, shot.File), ocr) is { } reading ? shot with { Reading = reading } : shot);
        }

        var renewed = manifest with { Shots = shots };
        var json = JsonSerializer.Serialize(renewed, UmaJson.Options);
        if (json == JsonSerializer.Serialize(manifest, UmaJson.Options))
        {
            return false;
        }

        await File.WriteAllTextAsync(Path.Combine(folder, CareerManifest.FileName), json);
        await changing.WaitAsync();
        try
        {
            await RefileAsync(career.VeteranId, resolver.Resolve(Readings(renewed)));
        }
        finally
        {
            changing.Release();
        }

        return true;
    }

    private static async Task<ScreenshotReading?> ReadAsync(string file, VeteranScreenshotReader ocr)
    {
        try
        {
            using var image = await Image.LoadAsync<Rgba32>(file);
            return await ocr.ReadAsync(image, CancellationToken.None);
        }
        catch (Exception error) when (error is IOException or UnknownImageFormatException or InvalidImageContentException)
        {
            return null;
        }
    }

    /// <summary>Deletes the lineage records that a record gone or replaced named and no record names now.</summary>
    private async Task DropUnusedLineageAsync(Veteran? record)
    {
        foreach (var parent in record?.ParentIds ?? [])
        {
            if (Records.Find(parent) is { Origin: VeteranOrigin.Lineage } && Lineage.ReferrerCount(parent, Records.Umas) == 0)
            {
                await Records.DeleteAsync(parent);
            }
        }
    }

    /// <summary>The record built again from a review, keeping its name and parents, and the career's counts.</summary>
    private async Task RefileAsync(string id, ScreenshotReview review)
    {
        var old = Records.Find(id);
        await StoreAsync(Fresh(id) with { Nickname = old?.Nickname ?? "", ParentIds = old?.ParentIds ?? ["", ""] }, review);
        Save([.. captured.Select(career => career.VeteranId == id
            ? career with { Doubtful = review.CheckCount, Unread = review.UnreadCount }
            : career)]);
    }

    // Applied onto an empty record, since applying only ever adds skills.
    private async Task StoreAsync(Veteran fresh, ScreenshotReview review) =>
        await Records.ImportAsync(await VeteranImport.ApplyAsync(Records, fresh, review.Result(), resolver.Skills));

    private static Veteran Fresh(string id) => new(id, 0, "", 0, VeteranStats.Empty, VeteranBuild.Empty,
        VeteranRaceRecord.Empty, [], [], ["", ""], DateTimeOffset.UtcNow, VeteranOrigin.Career);

    private static IReadOnlyList<ScreenshotReading> Readings(CareerManifest manifest) =>
        [.. manifest.Shots.Select(shot => shot.Reading ?? ScreenshotReading.NotFound)];

    private string NewId()
    {
        string id;
        do
        {
            id = VeteranIdGenerator.Next();
        }
        while (Records.Find(id) is not null || captured.Any(career => career.VeteranId == id));

        return id;
    }

    private void Save(IReadOnlyList<CapturedCareer> careers)
    {
        Directory.CreateDirectory(root);
        File.WriteAllText(Path.Combine(root, IndexFile), JsonSerializer.Serialize(careers, UmaJson.Options));
        captured = careers;
    }

    private void DeleteFolder(CapturedCareer career)
    {
        var folder = PathOf(career);
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, recursive: true);
        }
    }
}

using System.Text.Json;
using TalriTec.Abstractions;
using TalriTec.Common;

namespace TalriTec.Capture.Library;

/// <summary>The veteran records as one JSON file in the output folder.</summary>
public sealed class FileVeteranStorage(string path) : IVeteranStorage
{
    public Task<IReadOnlyList<Veteran>> GetAllAsync() => Task.FromResult<IReadOnlyList<Veteran>>(
        File.Exists(path) ? JsonSerializer.Deserialize<List<Veteran>>(File.ReadAllText(path), UmaJson.Options) ?? [] : []);

    // Written in one go, so a flush on close finishes without waiting on anything.
    public Task SaveAllAsync(IReadOnlyList<Veteran> umas)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, JsonSerializer.Serialize(umas, UmaJson.Options));
        return Task.CompletedTask;
    }
}

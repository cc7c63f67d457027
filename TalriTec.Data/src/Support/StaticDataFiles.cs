using System.Text.Json;

namespace TalriTec.Data.Support;

public sealed class StaticDataFiles
{
    private readonly DataPaths _paths;

    public StaticDataFiles(DataPaths paths)
    {
        _paths = paths;
    }

    /// <summary>
    /// Reads a JSON file from the static folder under the data directory; a missing file yields
    /// default unless required, which throws.
    /// </summary>
    public T? Load<T>(string fileName, bool required = false, JsonSerializerOptions? options = null)
    {
        var path = Path.Combine(_paths.DataDirectory, "static", fileName);
        if (!File.Exists(path))
        {
            return required
                ? throw new FileNotFoundException($"Required static data file is missing: {path}", path)
                : default;
        }

        using var stream = File.OpenRead(path);
        return JsonSerializer.Deserialize<T>(stream, options);
    }
}

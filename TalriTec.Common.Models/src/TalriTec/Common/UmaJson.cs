using System.Text.Json;
using System.Text.Json.Serialization;

namespace TalriTec.Common;

/// <summary>
/// The one set of JSON options every part reads and writes game data, records and bundles with:
/// camelCase names matched case-insensitively, numbers that may be quoted, enums by name.
/// </summary>
public static class UmaJson
{
    public static JsonSerializerOptions Options { get; } = new(JsonSerializerDefaults.Web)
    {
        Converters = { new JsonStringEnumConverter() }
    };
}

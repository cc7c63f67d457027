using System.Text.Json;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using TalriTec.Common;

namespace TalriTec.GameData;

/// <summary>
/// Round-trips a nested value through its own JSON shape, for storage in a jsonb column.
///
/// Both directions use <see cref="UmaJson.Options"/>, so a stored value has the same shape as
/// the same value serialized anywhere else with those options.
///
/// One shared instance per closed generic type.
/// </summary>
public sealed class JsonValueConverter<T> : ValueConverter<T, string>
{
    /// <summary>
    /// A single instance per T lets EF Core reuse it across every property of that type.
    /// </summary>
    public static readonly JsonValueConverter<T> Instance = new();

    private JsonValueConverter() : base(
        value => JsonSerializer.Serialize(value, UmaJson.Options),
        value => JsonSerializer.Deserialize<T>(value, UmaJson.Options)!)
    {
    }
}

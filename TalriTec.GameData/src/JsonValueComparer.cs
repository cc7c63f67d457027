using System.Text.Json;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using TalriTec.Common;

namespace TalriTec.GameData;

/// <summary>
/// Compares jsonb-backed nested values by their serialized form rather than by reference.
///
/// With the reference default, a nested value that was mutated in place never registered as
/// changed, so the update was not saved. Comparing the serialized shape gives all of this
/// store's jsonb columns one consistent semantic, and snapshots are deep copies made by a
/// serialize/deserialize round trip.
///
/// One instance per type, as with <see cref="JsonValueConverter{T}"/>.
/// </summary>
public sealed class JsonValueComparer<T> : ValueComparer<T>
{
    /// <summary>
    /// Shared per T, like the converter, so every jsonb property of one type tracks changes the
    /// same way.
    /// </summary>
    public static readonly JsonValueComparer<T> Instance = new();

    private JsonValueComparer() : base(
        (left, right) => JsonSerializer.Serialize(left, UmaJson.Options) == JsonSerializer.Serialize(right, UmaJson.Options),
        value => JsonSerializer.Serialize(value, UmaJson.Options).GetHashCode(StringComparison.Ordinal),
        value => JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(value, UmaJson.Options), UmaJson.Options)!)
    {
    }
}

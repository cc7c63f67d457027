using TalriTec.Abstractions;

namespace TalriTec.Services.Veterans;

/// <summary>A parent to create for an owner in a given slot, with its sparks.</summary>
public record ParentCreate(string OwnerId, int Slot, int CardId, LegacySparks Sparks);

/// <summary>A lineage member with its sparks.</summary>
public record LineageMember(string Id, int CardId, string Name, bool IsIncomplete, LegacySparks Sparks)
{
    /// <summary>Has a real card id.</summary>
    public bool HasArt => CardId > 0;
}

/// <summary>A keyed star total.</summary>
public record LineageTotal(string Key, int Stars);

/// <summary>Blue and pink star totals of a lineage.</summary>
public record LineageTotals(IReadOnlyList<LineageTotal> Blue, IReadOnlyList<LineageTotal> Pink)
{
    public bool IsSet => Blue.Count > 0 || Pink.Count > 0;
    public static LineageTotals Empty { get; } = new(Array.Empty<LineageTotal>(), Array.Empty<LineageTotal>());
}

/// <summary>
/// A parent together with its grandparents.
/// </summary>
public record LineageBranch(LineageMember Parent, IReadOnlyList<LineageMember> Grandparents)
{
    public bool IsSet => Parent is not null;
}

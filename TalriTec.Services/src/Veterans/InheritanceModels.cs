using System.Collections.Generic;
using TalriTec.Abstractions;

namespace TalriTec.Services.Veterans;

/// <summary>
/// A member of one family line with its sparks; <see cref="Self"/> marks the parent itself.
/// </summary>
public record InheritanceMember(string Id, int CardId, string Name, string Role,
                                LegacySparks Sparks, bool Self);

/// <summary>
/// One combined inheritance white with its star count and the members that carry it.
/// </summary>
public record InheritanceWhite(int GroupId, string Name, int Stars,
                               IReadOnlyList<InheritanceMember> Owners);

/// <summary>
/// The full parent-selection computation for one inheritance: the candidate pool, the combined
/// white rows, the lineage totals and the displayed white stars.
/// </summary>
public record InheritanceView(IReadOnlyList<InheritanceMember> Pool,
                              IReadOnlyList<InheritanceWhite> Combined,
                              LineageTotals Totals,
                              int WhiteStars)
{
    /// <summary>Whether the view carries anything to show.</summary>
    public bool IsSet => Combined.Count > 0 || Totals.IsSet;

    public static InheritanceView Empty { get; } =
        new([], [], LineageTotals.Empty, 0);
}

/// <summary>
/// A picked parent: its owner, slot and id.
/// </summary>
public record ParentPick(string OwnerId, int Slot, string Id);

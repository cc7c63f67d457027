/*
 * Projects each roster from the manager into a nav-menu row, in the manager's order.
 */
using TalriTec.Abstractions;

namespace TalriTec.Services;

/// <summary>Top-level category rows shown in the nav menu.</summary>
public static class RosterRows
{
    public static IReadOnlyList<RosterRow> Build(IRosterManager manager)
        => manager.Rosters
            .Select(roster => new RosterRow(roster.Id, roster.Name,
                roster.Count,
                Selected: !roster.IsLegacy && roster.Id == manager.SelectedId,
                roster.ChangedAt, roster.IsLegacy))
            .ToList();
}

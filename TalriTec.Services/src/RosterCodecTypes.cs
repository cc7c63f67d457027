namespace TalriTec.Services;

/// <summary>One support card of a shared roster and its limit break.</summary>
public record RosterEntry(int SupportId, int LimitBreak);

/// <summary>A decoded support roster code.</summary>
public record SharedRoster(string Name, IReadOnlyList<RosterEntry> Entries);

/// <summary>One character card of a shared roster and its stars.</summary>
public record UmaRosterEntry(int CardId, int Stars);

/// <summary>A decoded character roster code.</summary>
public record SharedUmaRoster(string Name, IReadOnlyList<UmaRosterEntry> Entries);

/// <summary>One nav menu row for a roster.</summary>
public record RosterRow(string Id, string Name, int Count, bool Selected, DateTimeOffset? ChangedAt, bool IsLegacy);

/// <summary>
/// The control for configuring a conditional unique effect: its kind, range, step, the value
/// that gives the full bonus, its unit and description, and whether it is a continuous range.
/// </summary>
public record UniqueControlSpec(
    UniqueControlKind Kind, int Min, int Max, int Step, int Optimal, string Unit, string Description, bool IsContinuous);

namespace TalriTec.Abstractions;

/// <summary>A roster list entry (no member ids); ChangedAt is when it last changed, IsLegacy marks the old single roster.</summary>
public sealed record RosterSummary(string Id, string Name, int Count, DateTimeOffset? ChangedAt = null, bool IsLegacy = false);

/// <summary>
/// Roster store with persistence and change notification.
/// </summary>
public interface IRosterManager
{
    /// <summary>
    /// Raised after the roster state changes, so views can refresh.
    /// </summary>
    event Action? Changed;

    string ItemNoun { get; }

    string Name { get; }

    /// <summary>
    /// Null when no roster is selected.
    /// </summary>
    string? SelectedId { get; }

    int Count { get; }

    bool IsLoaded { get; }

    IReadOnlyList<RosterSummary> Rosters { get; }

    /// <summary>
    /// Await this before reading Rosters, Count or SelectedId; IsLoaded reports whether loading has
    /// finished.
    /// </summary>
    Task EnsureLoadedAsync();

    Task SelectAsync(string id);

    Task CreateAsync(string name);

    /// <summary>
    /// Copies the roster with the given id under a new name.
    /// </summary>
    Task DuplicateAsync(string id, string name);

    Task RenameAsync(string id, string name);

    Task DeleteAsync(string id);

    /// <summary>Serializes a roster as a portable code.</summary>
    string Export(string id);

    /// <summary>Imports a code and returns the roster's name.</summary>
    Task<string> ImportAsync(string code);

    /// <summary>One-time migration from the old single-roster data.</summary>
    Task MigrateLegacyAsync();
}

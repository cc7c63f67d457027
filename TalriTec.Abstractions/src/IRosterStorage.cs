namespace TalriTec.Abstractions;

/// <summary>Roster list storage.</summary>
public interface IRosterStorage
{
    /// <summary>
    /// Returns every roster; SaveAllAsync writes the whole list back rather than one roster.
    /// </summary>
    Task<IReadOnlyList<StoredRoster>> GetAllAsync();

    Task SaveAllAsync(IReadOnlyList<StoredRoster> rosters);

    Task<string?> GetSelectedIdAsync();

    /// <summary>
    /// Passing null records that no roster is selected.
    /// </summary>
    Task SaveSelectedIdAsync(string? id);

    /// <summary>Old single-roster data, or <c>null</c> if there is none.</summary>
    Task<LegacyRosterData?> ReadLegacyAsync();

    /// <summary>Removes the old single-roster data.</summary>
    Task ClearLegacyAsync();
}

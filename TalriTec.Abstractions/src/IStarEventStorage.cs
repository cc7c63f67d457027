namespace TalriTec.Abstractions;

/// <summary>
/// Persists the Aim-for-Stars snapshot.
/// </summary>
public interface IStarEventStorage
{
    /// <summary>
    /// Returns a single snapshot stored under a local-only key.
    /// </summary>
    Task<StarEventProgress> GetAsync();

    Task SaveAsync(StarEventProgress progress);
}

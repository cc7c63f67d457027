namespace TalriTec.Abstractions;

/// <summary>Career or Trackblazer race-plan library plus the current plan.</summary>
public interface IRacePlanStorage
{
    /// <summary>
    /// The flag picks the Trackblazer library over the Career one; each uses its own key.
    /// </summary>
    Task<IReadOnlyList<SavedRacePlan>> ListAsync(bool trackblazer);

    Task SaveAsync(string name, string code, bool trackblazer);

    Task DeleteAsync(string name, bool trackblazer);

    /// <summary>The in-progress plan code, or <c>""</c> if none.</summary>
    Task<string> GetCurrentAsync(bool trackblazer);

    /// <summary>
    /// Current plans are local-only, while saved libraries belong to the synced set.
    /// </summary>
    Task SaveCurrentAsync(string code, bool trackblazer);

    /// <summary>One-time migration of legacy race-plan data.</summary>
    Task MigrateLegacyAsync();

    /// <summary>
    /// Lets callers check for legacy data before running MigrateLegacyAsync.
    /// </summary>
    Task<bool> HasLegacyAsync();
}

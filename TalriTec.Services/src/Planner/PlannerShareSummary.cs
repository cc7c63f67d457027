/*
 * Builds the share title and description for a race schedule. The description reports the race
 * count and the stat points from active stat-boost epithets.
 */
namespace TalriTec.Services.Planner;

// The share title and description for a schedule.
public static class PlannerShareSummary
{
    private const string StatBoostRewardType = "stat_boost";
    private const string DefaultDescription = "Plan your career race schedule across all standard career races.";

    /// <summary>
    /// A null, empty or whitespace-only name gets the generic title.
    /// </summary>
    public static string Title(string planName) =>
        string.IsNullOrWhiteSpace(planName) ? "Race Schedule Planner" : planName + " - Race Planner";

    public static string Description(int raceCount, IReadOnlyList<TrackblazerEpithetEvaluator.EpithetResult> epithetResults)
    {
        if (raceCount == 0)
        {
            return DefaultDescription;
        }

        var race = raceCount == 1 ? "race" : "races";
        var totalStats = TotalStatsGained(epithetResults);
        if (totalStats == 0)
        {
            return $"{raceCount} {race} planned";
        }

        // This counts every active result, including those with non-stat rewards, while the stat
        // total counts only stat_boost rewards.
        var epithetCount = epithetResults.Count(result => result.Active);
        return $"{raceCount} {race} · +{totalStats} stats from {epithetCount} {(epithetCount == 1 ? "epithet" : "epithets")}";
    }

    /// <summary>
    /// Each active stat_boost result adds Amount × StatCount. A missing Amount counts as 0 and a
    /// missing StatCount as 1, so 10 across 3 stats adds 30.
    /// </summary>
    private static int TotalStatsGained(IReadOnlyList<TrackblazerEpithetEvaluator.EpithetResult> epithetResults) =>
        epithetResults
            .Where(result => result.Active && result.Epithet.Reward.Type == StatBoostRewardType)
            .Sum(result => (result.Epithet.Reward.Amount ?? 0) * (result.Epithet.Reward.StatCount ?? 1));
}

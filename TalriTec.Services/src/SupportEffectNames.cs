/*
 * Looks up display names for support-card effect type IDs.
 */
namespace TalriTec.Services;

/// <summary>Human names for support-card effect types.</summary>
public static class SupportEffectNames
{
    /// <summary>
    /// The keys run from 1 to 32 with no gaps.
    /// </summary>
    private static readonly Dictionary<int, string> Names = new()
    {
        [1] = "Friendship Bonus",
        [2] = "Mood Effect",
        [3] = "Speed Bonus",
        [4] = "Stamina Bonus",
        [5] = "Power Bonus",
        [6] = "Guts Bonus",
        [7] = "Wit Bonus",
        [8] = "Training Effectiveness",
        [9] = "Initial Speed",
        [10] = "Initial Stamina",
        [11] = "Initial Power",
        [12] = "Initial Guts",
        [13] = "Initial Wit",
        [14] = "Initial Friendship Gauge",
        [15] = "Race Bonus",
        [16] = "Fan Bonus",
        [17] = "Hint Levels",
        [18] = "Hint Frequency",
        [19] = "Specialty Priority",
        [20] = "Max Speed",
        [21] = "Max Stamina",
        [22] = "Max Power",
        [23] = "Max Guts",
        [24] = "Max Wit",
        [25] = "Event Recovery",
        [26] = "Event Effectiveness",
        [27] = "Failure Protection",
        [28] = "Energy Cost Reduction",
        [29] = "Minigame Effectiveness",
        [30] = "Skill Point Bonus",
        [31] = "Wit Friendship Recovery",
        [32] = "Initial Skill Points",
    };

    /// <summary>
    /// An ID with no entry falls back to "Effect " plus the number, so for example 40 gives "Effect
    /// 40". A name is always returned.
    /// </summary>
    public static string Get(int typeId)
        => Names.TryGetValue(typeId, out var name) ? name : $"Effect {typeId}";
}

/*
 * Formats a flagged facility as text in one StringBuilder chain: the fixed input lines, then NPC,
 * Aoharu and MANT lines only when they hold something, then the two observed rows.
 */
using System.Text;

namespace TalriTec.Services.Training;

/// <summary>
/// A flagged facility written out as a plain-text case: every input of the tile and the gains the
/// game showed, one fact a line.
/// </summary>
public static class TrainingCaseSnippet
{
    /// <summary>
    /// The last row is added with Append rather than AppendLine, so the text ends without a
    /// trailing newline.
    /// </summary>
    public static string Build(
        string name, TrainingScenario scenario, TrainingType facility, int level, int moodLevel, GrowthRates growth,
        IReadOnlyList<TileSupport> supports, IReadOnlyList<TrainingNpc>? npcs, AoharuTileState aoharu,
        MantTileState mant, TrainingGains observedBase, TrainingGains observedScenario)
    {
        // Supports are joined by semicolons, or shown as none when the list is empty; a support at
        // limit break 4 with rainbow ends in (LB 4, rainbow).
        var text = new StringBuilder()
            .AppendLine($"Case: {name}")
            .AppendLine($"Scenario: {TrainingLabels.ScenarioLabel(scenario)}; facility {facility} level {level}; mood {TrainingLabels.MoodLabel(moodLevel)}")
            .AppendLine($"Growth %: {growth.Speed}/{growth.Stamina}/{growth.Power}/{growth.Guts}/{growth.Wit}")
            .AppendLine("Supports: " + (supports.Count == 0 ? "none" : string.Join("; ", supports.Select(support =>
                $"{support.Card.SupportId} {support.Card.CharName} (LB {support.LimitBreak}{(support.Rainbow ? ", rainbow" : "")})"))));
        // The NPC line is skipped both when the list is null and when it is empty.
        if (npcs is { Count: > 0 })
            text.AppendLine("NPCs: " + string.Join(", ", npcs.Select(npc => npc.Name)));
        if (aoharu != AoharuTileState.None)
            text.AppendLine($"Aoharu: flames {aoharu.Flames}, linked {aoharu.LinkedParticipants}, bursts {aoharu.NormalBursts} normal / {aoharu.ExtremeBursts} extreme");
        if (mant != MantTileState.None)
            text.AppendLine($"MANT: megaphone {mant.Megaphone}, ankle weights {mant.AnkleWeights}");
        return text
            .AppendLine($"Observed training: {Gains(observedBase)}")
            .Append($"Observed scenario bonus: {Gains(observedScenario)}")
            .ToString();
    }

    /// <summary>
    /// Both observed rows use this order: the five stats as on the growth line, then skill points.
    /// </summary>
    private static string Gains(TrainingGains gains) =>
        $"Spd {gains.Speed}, Sta {gains.Stamina}, Pow {gains.Power}, Gut {gains.Guts}, Wit {gains.Wit}, SP {gains.SkillPoints}";
}

/*
 * Turns scenarios and integer mood levels into display text and icon paths, and supplies the fixed
 * lists the calculator offers as choices.
 */
using System.Collections.Generic;
using System.Globalization;

namespace TalriTec.Services.Training;

/// <summary>Display names, option lists, and mood presentation shared by
/// the training calculator and its elements.</summary>
public static class TrainingLabels
{
    /// <summary>
    /// Display order of the scenario choices; a scenario left out of this list is not offered.
    /// </summary>
    public static IReadOnlyList<TrainingScenario> Scenarios { get; } =
        [TrainingScenario.Ura, TrainingScenario.Aoharu, TrainingScenario.GrandLive, TrainingScenario.Mant, TrainingScenario.UnityCupChart];

    /// <summary>Great → Awful, as the calculator enumerates moods.</summary>
    public static IReadOnlyList<int> MoodLevels { get; } = [2, 1, 0, -1, -2];

    /// <summary>
    /// Any enum value without a case falls back to its member name.
    /// </summary>
    public static string ScenarioLabel(TrainingScenario scenario) => scenario switch
    {
        TrainingScenario.Ura => "URA Finale",
        TrainingScenario.Aoharu => "Aoharu Cup",
        TrainingScenario.GrandLive => "Grand Live",
        TrainingScenario.Mant => "Make a New Track",
        TrainingScenario.UnityCupChart => "Unity Cup (chart)",
        _ => scenario.ToString(),
    };

    /// <summary>
    /// Values outside −2 to 2 fall back to the number itself, so 3 gives "3", formatted without
    /// regard to culture.
    /// </summary>
    public static string MoodLabel(int mood) => mood switch
    {
        2 => "Great",
        1 => "Good",
        0 => "Normal",
        -1 => "Bad",
        -2 => "Awful",
        _ => mood.ToString(CultureInfo.InvariantCulture),
    };

    /// <summary>
    /// Moods outside −2 to 2 get an empty string, so there is no icon for them.
    /// </summary>
    public static string MoodIcon(int mood) => mood switch
    {
        2 => "/img/icons/mood/mood_great.png",
        1 => "/img/icons/mood/mood_good.png",
        0 => "/img/icons/mood/mood_normal.png",
        -1 => "/img/icons/mood/mood_bad.png",
        -2 => "/img/icons/mood/mood_awful.png",
        _ => "",
    };
}

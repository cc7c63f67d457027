/*
 * Bundles the training simulator's settings into one immutable record with a ready-made default.
 */
namespace TalriTec.Services.Training;

public record TrainingSimConfig(
    TrainingScenario Scenario,
    int FacilityLevel,
    int MoodLevel,
    bool Rainbow,
    bool ShowOffTrainings,
    GrowthRates Growth)
{
    /// <summary>
    /// Starts from the Ura scenario, facility level 5, mood level 2, rainbow on, show-off off and
    /// zero growth.
    /// </summary>
    public static readonly TrainingSimConfig Default =
        new(TrainingScenario.Ura, 5, 2, true, false, GrowthRates.Zero);
}

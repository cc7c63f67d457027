/*
 * Gives each training facility its label, short label, icon and color for display, with All fixing
 * the order in which the five facilities are listed.
 */
namespace TalriTec.Services.Training;

public static class FacilityDisplay
{
    /// <summary>
    /// Fixed display order of the five facilities.
    /// </summary>
    public static readonly IReadOnlyList<TrainingType> All = new[]
    {
        TrainingType.Speed,
        TrainingType.Stamina,
        TrainingType.Power,
        TrainingType.Guts,
        TrainingType.Wit
    };

    /// <summary>
    /// The label is the enum member's own name, e.g. TrainingType.Speed gives "Speed".
    /// </summary>
    public static string Name(TrainingType facility) => facility.ToString();

    /// <summary>
    /// Any value other than the five facilities falls back to ToString instead of a three-letter
    /// abbreviation.
    /// </summary>
    public static string ShortName(TrainingType stat) => stat switch
    {
        TrainingType.Speed => "Spd",
        TrainingType.Stamina => "Sta",
        TrainingType.Power => "Pow",
        TrainingType.Guts => "Gut",
        TrainingType.Wit => "Wit",
        _ => stat.ToString()
    };

    /// <summary>
    /// Only forwards to TrainingCalculator.FacilityIcon.
    /// </summary>
    public static string Icon(TrainingType facility) => TrainingCalculator.FacilityIcon(facility);

    /// <summary>Stat color per facility.</summary>
    public static string Color(TrainingType facility) => facility switch
    {
        TrainingType.Speed => "#378ADD",
        TrainingType.Stamina => "#E24B4A",
        TrainingType.Power => "#EF9F27",
        TrainingType.Guts => "#D85A30",
        TrainingType.Wit => "#639922",
        _ => "#888780"
    };
}

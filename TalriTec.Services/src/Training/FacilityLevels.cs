/*
 * Keeps one level per training facility. For reads a level by training type and returns 1 for any
 * unlisted type. Set clamps levels to 1..5 and ignores unlisted types.
 */
namespace TalriTec.Services.Training;

/// <summary>Trainee facility levels backing the compare view; every facility starts at the maximum level.</summary>
public sealed class FacilityLevels
{
    public int Speed { get; set; } = 5;
    public int Stamina { get; set; } = 5;
    public int Power { get; set; } = 5;
    public int Guts { get; set; } = 5;
    public int Wit { get; set; } = 5;

    public int For(TrainingType facility) => facility switch
    {
        TrainingType.Speed => Speed,
        TrainingType.Stamina => Stamina,
        TrainingType.Power => Power,
        TrainingType.Guts => Guts,
        TrainingType.Wit => Wit,
        _ => 1
    };

    public void Set(TrainingType facility, int level)
    {
        // The clamp applies only through Set; the public setters store whatever they are given, so
        // a level of 9 set through Set becomes 5.
        var clamped = Math.Clamp(level, 1, 5);
        switch (facility)
        {
            case TrainingType.Speed: Speed = clamped; break;
            case TrainingType.Stamina: Stamina = clamped; break;
            case TrainingType.Power: Power = clamped; break;
            case TrainingType.Guts: Guts = clamped; break;
            case TrainingType.Wit: Wit = clamped; break;
        }
    }
}

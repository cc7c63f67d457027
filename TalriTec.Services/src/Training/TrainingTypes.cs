/*
 * Holds training results: gains carry five stat values plus skill points and add field by field,
 * and a breakdown keeps training and bonus gains apart and sums them for the total.
 */
using TalriTec.Common.Models;

namespace TalriTec.Services.Training;

public record TileSupport(UmaSupportCard Card, int LimitBreak, bool Rainbow = false);

public record TrainingGains(int Speed, int Stamina, int Power, int Guts, int Wit, int SkillPoints)
{
    /// <summary>
    /// Any stat outside the five listed yields 0, and skill points are never returned here.
    /// </summary>
    public int For(TrainingType stat) => stat switch
    {
        TrainingType.Speed   => Speed,
        TrainingType.Stamina => Stamina,
        TrainingType.Power   => Power,
        TrainingType.Guts    => Guts,
        TrainingType.Wit     => Wit,
        _ => 0
    };

    public static TrainingGains operator +(TrainingGains left, TrainingGains right)
        => new(
            left.Speed   + right.Speed,
            left.Stamina + right.Stamina,
            left.Power   + right.Power,
            left.Guts    + right.Guts,
            left.Wit     + right.Wit,
            left.SkillPoints + right.SkillPoints);
}

public record TrainingBreakdown(TrainingGains Training, TrainingGains Bonus)
{
    public static readonly TrainingBreakdown None = new(
        new TrainingGains(0, 0, 0, 0, 0, 0),
        new TrainingGains(0, 0, 0, 0, 0, 0));
    
    /// <summary>
    /// Recomputed on each read; for example, Speed 10 training plus 5 bonus gives 15.
    /// </summary>
    public TrainingGains Total => Training + Bonus;
}

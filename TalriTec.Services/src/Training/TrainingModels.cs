using System;
using TalriTec.Common.Models;

namespace TalriTec.Services.Training;

/// <summary>One facility cell across the five facility levels. At(level)
/// clamps the level to 1–5 and returns that level's value.</summary>
public readonly record struct GainRange(int Level1, int Level2, int Level3, int Level4, int Level5)
{
    public int At(int level) => Math.Clamp(level, 1, 5) switch
    {
        1 => Level1,
        2 => Level2,
        3 => Level3,
        4 => Level4,
        _ => Level5,
    };
}

/// <summary>Base gains of one facility across its stat targets —
/// SPD, STA, POW, GUTS, WIT and Skill Points (the order the facility
/// tables list).</summary>
public record FacilityBase(
    GainRange Speed, GainRange Stamina, GainRange Power,
    GainRange Guts, GainRange Wit, GainRange SkillPoints)
{
    public GainRange Stat(TrainingType stat) => stat switch
    {
        TrainingType.Speed => Speed,
        TrainingType.Stamina => Stamina,
        TrainingType.Power => Power,
        TrainingType.Guts => Guts,
        TrainingType.Wit => Wit,
        _ => default,
    };
}

/// <summary>The five per-stat training growth rates of a trainee, percent.</summary>
public record GrowthRates(int Speed, int Stamina, int Power, int Guts, int Wit)
{
    public static readonly GrowthRates Zero = new(0, 0, 0, 0, 0);

    public int For(TrainingType stat) => stat switch
    {
        TrainingType.Speed => Speed,
        TrainingType.Stamina => Stamina,
        TrainingType.Power => Power,
        TrainingType.Guts => Guts,
        TrainingType.Wit => Wit,
        _ => 0,
    };

    /// <summary>The growth rates projected by a trainee's stat bonuses —
    /// the same five values, in the same SPD/STA/POW/GUTS/WIT order.</summary>
    public static GrowthRates FromBonuses(UmaStatBonuses bonuses) =>
        new(bonuses.Speed, bonuses.Stamina, bonuses.Power, bonuses.Guts, bonuses.Wisdom);
}

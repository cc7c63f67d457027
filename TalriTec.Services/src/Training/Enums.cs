/*
 * Option enums for the training scenarios, their scenario-specific items and states, and the five
 * training types.
 */
namespace TalriTec.Services.Training;

public enum AoharuBurst
{
    None,
    Normal,
    Extreme,
}

public enum AoharuSpirit
{
    None,
    Flame,
    Burst,
    Extreme,
}

/// <summary>
/// Each weight is its own bit, so several can be combined; Speed | Power, for example, is 5.
/// </summary>
[Flags]
public enum MantAnkleWeights
{
    None = 0,
    Speed = 1,
    Stamina = 2,
    Power = 4,
    Guts = 8,
}

public enum MantMegaphone
{
    None,
    Coaching,
    Motivating,
    Empowering,
}

public enum TrainingScenario
{
    Ura,
    Aoharu,
    Mant,
    UnityCupChart,
    GrandLive,
}

public enum TrainingType
{
    Speed,
    Stamina,
    Power,
    Guts,
    Wit,
}

/*
 * Enums naming the legs of a race, skill effect categories and kinds of track segment.
 */
namespace TalriTec.Services.Track;

public enum RaceLeg
{
    Opening,
    Middle,
    Final,
    LastSpurt,
}

public enum SkillType
{
    Speed,
    Acceleration,
    Recovery,
    Debuff,
    Utility,
}

public enum TrackSegmentKind
{
    StartRun,
    Straight,
    Corner,
    HomeStraight,
}

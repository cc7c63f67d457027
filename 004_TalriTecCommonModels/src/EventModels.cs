namespace TalriTec.Common.Models;

// -- Effect values --------------------------------------------------------------------

public enum EventEffectKind
{
    /// <summary>
    /// No explicit numbers, so inserting or reordering members changes the integer of every later
    /// kind.
    /// </summary>
    Speed,
    Stamina,
    Power,
    Guts,
    Wit,
    SkillPoints,
    Energy,
    MaxEnergy,
    Mood,
    Bond,
    SkillHint,
    SkillGain,
    StatusEffect,
    Other,
    Note,
}

// -- Branch conditions ------------------------------------------------------------------

public enum EventConditionKind
{
    WinRace,
    WinAny,
    ParticipateRace,
    TripleCrown,
    SpringTripleCrown,
    AutumnTripleCrownSenior,
    TripleTiara,
    BeatRival,
    LoseToRival,
    RivalDraw,
    PickAndWin,
    DontPickAndWin,
    DoNotParticipate,
    LoseRace,
    WinAllOf,
    WinSomeOf,
    WinWithStrategy,
    WinWithoutStrategy,
    WinG1WithStrategy,
    UseStrategy,
    WinG1AtTrack,
    WinAtTrack,
    WinG1Count,
    WinG1CountInYear,
    NeverWonG1,
    AlreadyWonG1,
    WinGradedStreak,
    WinOnStreak,
    ReachFans,
    ReachFansBeforeFinals,
    TripleCrownRoute,
    ThirdInNonGoalRace,
    MeetCareerGoal,
    WinRaceTwice,
    PlaceInRace,
    DoNotWinRace,
    DistanceWinsBranch,
    TrackWinsBranch,
    PopularityFavourite,
    ClearObjective,
    BrianFiveG1,
    GoldCityRace,
    WinConnectLive,
    /// <summary>
    /// Descriptive, Date and Other cover conditions that none of the specific kinds above describe.
    /// </summary>
    Descriptive,
    Date,
    BeatRivals,
    Other,
}

// -- Career goals ------------------------------------------------------------------------

public enum CareerGoalKind
{
    Race,
    GradePlacement,
    FanCount,
}

public enum CmZodiacSign
{
    /// <summary>
    /// Numbered 1 to 12 from Capricorn, so 0 is not a sign.
    /// </summary>
    Capricorn = 1,
    Aquarius = 2,
    Pisces = 3,
    Aries = 4,
    Taurus = 5,
    Gemini = 6,
    Cancer = 7,
    Leo = 8,
    Virgo = 9,
    Libra = 10,
    Scorpio = 11,
    Sagittarius = 12,
}

// -- Catalog sections ----------------------------------------------------------------------

public enum CareerEventSection
{
    /// <summary>
    /// Numbers follow declaration order, with Chain at 0, so new sections belong at the end.
    /// </summary>
    Chain,
    CareerStory,
    Secret,
    Random,
    Shared,
    Special,
    Scenario,
}

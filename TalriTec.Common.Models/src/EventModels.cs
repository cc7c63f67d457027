/*
 * Describes career events as plain data, with no logic of their own. An event carries its ids, a
 * section from CareerEventSection, an order, and lists of conditions and choices. Each choice
 * holds outcomes and each outcome holds effects, so reading an event's result walks event, choice,
 * outcome, effect. Conditions pair a kind with optional parameters such as race ids, counts, a
 * track, date parts, text and character ids.
 */
namespace TalriTec.Common.Models;

// -- Effect values --------------------------------------------------------------------

public enum EventEffectKind
{
    /// <summary>
    /// No member has an explicit value, so each takes its position from 0 (Speed is 0, Note is 14).
    /// Inserting or reordering members shifts every later number, which matters wherever these are
    /// stored or compared as integers.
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
    /// <summary>
    /// These are numbered implicitly from 0 in this order, so a kind added anywhere but the end
    /// renumbers all the kinds after it.
    /// </summary>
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

/// <summary>
/// Values start at 1, so the default value 0 names no sign, and a zeroed field reads as none of
/// these members.
/// </summary>
public enum CmZodiacSign
{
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
    Chain,
    CareerStory,
    Secret,
    Random,
    Shared,
    Special,
    Scenario,
}

// -- Events ----------------------------------------------------------------------------------

public class UmaCareerEvent
{
    public long StoryId { get; set; }
    public string Name { get; set; } = "";
    /// <summary>
    /// All four ids are nullable, so an event may name any mix of character, card, support and
    /// scenario, or none.
    /// </summary>
    public int? CharId { get; set; }
    public int? CardId { get; set; }
    public int? SupportId { get; set; }
    public int? ScenarioId { get; set; }
    public CareerEventSection Section { get; set; }
    public int Order { get; set; }
    /// <summary>
    /// Both lists start empty rather than null, so callers can add to them or loop over them
    /// without a null check unless null is assigned.
    /// </summary>
    public List<UmaEventCondition> Conditions { get; set; } = new();
    public List<UmaEventChoice> Choices { get; set; } = new();
}

public class UmaEventChoice
{
    public int Ordinal { get; set; }
    public string Text { get; set; } = "";
    public List<UmaEventOutcome> Outcomes { get; set; } = new();
}

public class UmaEventOutcome
{
    /// <summary>
    /// "di" and "di_s" mark a random branch.
    /// </summary>
    public string Label { get; set; } = "";
    public List<UmaEventEffect> Effects { get; set; } = new();
}

public class UmaEventEffect
{
    public EventEffectKind Kind { get; set; }
    public int Value { get; set; }
    public string? ValueText { get; set; }
    public bool IsRandom { get; set; }
    public string? StatusName { get; set; }
    public int? SkillId { get; set; }
}

public class UmaEventCondition
{
    public EventConditionKind Kind { get; set; }
    public List<int> RaceIds { get; set; } = new();
    public int? Count { get; set; }
    public int? CountMax { get; set; }
    public int? RunningStyle { get; set; }
    public int? TrackId { get; set; }
    public int? Year { get; set; }
    public int? Month { get; set; }
    public int? Half { get; set; }
    public string? Text { get; set; }
    public List<int> CharaIds { get; set; } = new();
}

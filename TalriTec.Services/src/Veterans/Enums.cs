/*
 * Enums for reviewing veteran data read from screenshots: match confidence, icon and issue kinds,
 * captured fields, and sort order.
 */
namespace TalriTec.Services.Veterans;

public enum MatchQuality
{
    /// <summary>
    /// Missing is the default value, ordered below Plausible and Confident.
    /// </summary>
    Missing,
    Plausible,
    Confident,
}

public enum ReviewIconKind
{
    Card,
    Skill,
    Support,
}

public enum ReviewIssueKind
{
    Card,
    Rating,
    Stat,
    Grade,
    Skill,
    DeckSlot,
    RaceOutcome,
    Spark,
}

/// <summary>
/// Each field is its own bit; All is 511, the sum of the nine bits 1 through 256, so it covers
/// every field.
/// </summary>
[Flags]
public enum ScreenshotFields
{
    None = 0,
    Card = 1,
    Rating = 2,
    Stats = 4,
    Build = 8,
    Skills = 16,
    Deck = 32,
    Record = 64,
    Sparks = 128,
    Parents = 256,
    All = 511,
}

public enum VeteranSort
{
    Rating,
    Recent,
    Name,
}

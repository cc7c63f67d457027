/*
 * Positional records model a meet with its schedule and conditions, each property mapped by
 * System.Text.Json attributes to a snake_case JSON key.
 */
using System.Text.Json.Serialization;

namespace TalriTec.Common.Models;

/// <summary>
/// Record equality compares the List properties by reference, so meets with equal list contents
/// differ unless they share list instances; NotableSkills defaults to null.
/// </summary>
public record CmMeet(
    [property: JsonPropertyName("id")] int Id,
    [property: JsonPropertyName("label")] string Label,
    [property: JsonPropertyName("title")] string Title,
    [property: JsonPropertyName("zodiac")] CmZodiacSign Zodiac,
    [property: JsonPropertyName("course_key")] string CourseKey,
    [property: JsonPropertyName("conditions")] CmConditions Conditions,
    [property: JsonPropertyName("schedule")] CmSchedule Schedule,
    [property: JsonPropertyName("greens")] List<int> Greens,
    [property: JsonPropertyName("stat_requirements")] List<CmStatRequirement> StatRequirements,
    [property: JsonPropertyName("aces")] CmAceInfo? Aces,
    [property: JsonPropertyName("parents")] CmParentInfo? Parents,
    [property: JsonPropertyName("decks")] List<CmDeck> Decks,
    [property: JsonPropertyName("notable_skills")] CmNotableSkills? NotableSkills = null);

/// <summary>
/// Each time keeps its own offset, and nothing here requires the four to be in order.
/// </summary>
public record CmSchedule(
    [property: JsonPropertyName("signup")] DateTimeOffset Signup,
    [property: JsonPropertyName("round1")] DateTimeOffset Round1,
    [property: JsonPropertyName("round2")] DateTimeOffset Round2,
    [property: JsonPropertyName("finals")] DateTimeOffset Finals);

/// <summary>
/// Only Time is optional and defaults to null.
/// </summary>
public record CmConditions(
    [property: JsonPropertyName("weather")] string Weather,
    [property: JsonPropertyName("ground")] string Ground,
    [property: JsonPropertyName("season")] string Season,
    [property: JsonPropertyName("time")] string? Time = null);

/*
 * Mutable draft objects that the meet editor fills in and serializes. Every property carries an
 * explicit JsonPropertyName, and System.Text.Json lets that name override any naming policy, so
 * the snake_case names hold even under UmaJson's camelCase options. Nested objects and lists start
 * as new, empty instances, so a fresh draft serializes with empty structures rather than nulls. A
 * deck keeps its cards in two forms: a flat Cards list and an optional Slots list.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using TalriTec.Common.Models;

namespace TalriTec.Services.Cm;

/// <summary>
/// The editable form of a meet, with the same snake_case JSON names as <see cref="CmMeet"/>.
/// </summary>
public sealed class CmMeetDraft
{
    [JsonPropertyName("id")] public int Id { get; set; }
    [JsonPropertyName("label")] public string Label { get; set; } = "";
    [JsonPropertyName("title")] public string Title { get; set; } = "";
    /// <summary>
    /// Written by name when serialized with UmaJson.Options, whose JsonStringEnumConverter is
    /// registered; with other options it is written as a number.
    /// </summary>
    [JsonPropertyName("zodiac")] public CmZodiacSign Zodiac { get; set; }
    [JsonPropertyName("course_key")] public string CourseKey { get; set; } = "";
    [JsonPropertyName("conditions")] public CmConditionsDraft Conditions { get; set; } = new();
    [JsonPropertyName("schedule")] public CmScheduleDraft Schedule { get; set; } = new();
    [JsonPropertyName("aces")] public CmAceInfoDraft Aces { get; set; } = new();
    [JsonPropertyName("parents")] public CmParentInfoDraft Parents { get; set; } = new();
    [JsonPropertyName("decks")] public List<CmDeckDraft> Decks { get; set; } = [];
    [JsonPropertyName("notable_skills")] public CmNotableSkillsDraft NotableSkills { get; set; } = new();
}

public sealed class CmScheduleDraft
{
    /// <summary>
    /// Each round stays default(DateTimeOffset) until it is set; nothing here checks that the
    /// rounds are in order.
    /// </summary>
    [JsonPropertyName("signup")] public DateTimeOffset Signup { get; set; }
    [JsonPropertyName("round1")] public DateTimeOffset Round1 { get; set; }
    [JsonPropertyName("round2")] public DateTimeOffset Round2 { get; set; }
    [JsonPropertyName("finals")] public DateTimeOffset Finals { get; set; }
}

public sealed class CmConditionsDraft
{
    /// <summary>
    /// These are free strings, so nothing here limits them to the CmEditOptions choices; only Time
    /// is nullable, so it alone may be absent.
    /// </summary>
    [JsonPropertyName("weather")] public string Weather { get; set; } = "";
    [JsonPropertyName("ground")] public string Ground { get; set; } = "";
    [JsonPropertyName("season")] public string Season { get; set; } = "";
    [JsonPropertyName("time")] public string? Time { get; set; }
}

public sealed class CmAceInfoDraft
{
    [JsonPropertyName("styles")] public List<CmStyleAcesDraft> Styles { get; set; } = [];
}

public sealed class CmStyleAcesDraft
{
    /// <summary>
    /// Holds a running-style code such as "front", as listed in CmFormatters.Styles, and not its
    /// label.
    /// </summary>
    [JsonPropertyName("style")] public string Style { get; set; } = "";
    [JsonPropertyName("tiers")] public List<CmAceTierDraft> Tiers { get; set; } = [];
}

public sealed class CmAceTierDraft
{
    [JsonPropertyName("rank")] public string Rank { get; set; } = "";
    [JsonPropertyName("umas")] public List<int> Umas { get; set; } = [];
}

public sealed class CmParentInfoDraft
{
    [JsonPropertyName("general")] public CmParentGeneralDraft General { get; set; } = new();
}

public sealed class CmParentGeneralDraft
{
    [JsonPropertyName("grid")] public CmInheritanceGridDraft Grid { get; set; } = new();
}

public sealed class CmInheritanceGridDraft
{
    [JsonPropertyName("rows")] public List<CmInheritanceRowDraft> Rows { get; set; } = [];
}

public sealed class CmDeckDraft
{
    [JsonPropertyName("name")] public string Name { get; set; } = "";
    /// <summary>
    /// Uses the same style codes as CmStyleAcesDraft.Style.
    /// </summary>
    [JsonPropertyName("style")] public string Style { get; set; } = "";
    [JsonPropertyName("note")] public string Note { get; set; } = "";
    [JsonPropertyName("cards")] public List<CmDeckCardDraft> Cards { get; set; } = [];
    /// <summary>Null for a deck saved before slots existed; its cards are then one slot each.</summary>
    [JsonPropertyName("slots")] public List<CmDeckSlotDraft>? Slots { get; set; }
}

public sealed class CmDeckSlotDraft
{
    [JsonPropertyName("options")] public List<CmDeckCardDraft> Options { get; set; } = [];
    [JsonPropertyName("borrow")] public bool IsBorrow { get; set; }
    /// <summary>
    /// Kept as a string here, whereas DeckSlotState holds the flex type as a SupportCardType enum.
    /// </summary>
    [JsonPropertyName("flex_type")] public string? FlexType { get; set; }
}

public sealed class CmDeckCardDraft
{
    [JsonPropertyName("support_id")] public int SupportId { get; set; }
    /// <summary>
    /// Not range-checked here; DeckCodec.Decode clamps limit breaks to 0..4 only when it reads a
    /// share code.
    /// </summary>
    [JsonPropertyName("limit_break")] public int LimitBreak { get; set; }
}

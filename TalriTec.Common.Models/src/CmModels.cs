/*
 * Immutable records that System.Text.Json maps to and from JSON, with each property bound to a
 * lowercase or snake_case key through JsonPropertyName on the generated property. The types nest:
 * ace info holds per-style tiers, and a deck holds cards plus optional inherit and slot lists
 * whose options reuse the card record. Notable skills and parent rows share the same front, pace,
 * late, end and general keys.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TalriTec.Common.Models;

/// <summary>
/// Gold recovery is the only optional stat and defaults to 0 when it is not passed.
/// </summary>
public record CmStatRequirement(
    [property: JsonPropertyName("label")] string Label,
    [property: JsonPropertyName("spd")] int Spd,
    [property: JsonPropertyName("sta")] int Sta,
    [property: JsonPropertyName("pwr")] int Pwr,
    [property: JsonPropertyName("guts")] int Guts,
    [property: JsonPropertyName("wit")] int Wit,
    [property: JsonPropertyName("gold_recovery")] int GoldRecovery = 0
);

public record CmAceInfo(
    [property: JsonPropertyName("styles")] List<CmStyleAces> Styles
);

public record CmStyleAces(
    [property: JsonPropertyName("style")] string Style,
    [property: JsonPropertyName("tiers")] List<CmAceTier> Tiers
);

public record CmAceTier(
    [property: JsonPropertyName("rank")] string Rank,
    [property: JsonPropertyName("umas")] List<int> Umas
);

/// <summary>
/// Inherit and Slots are nullable and default to null, so code reading a deck must handle their
/// absence.
/// </summary>
public record CmDeck(
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("style")] string Style,
    [property: JsonPropertyName("note")] string Note,
    [property: JsonPropertyName("cards")] List<CmDeckCard> Cards,
    [property: JsonPropertyName("inherit")] List<CmDeckInherit>? Inherit = null,
    [property: JsonPropertyName("slots")] List<CmDeckSlot>? Slots = null
);

/// <summary>
/// A slot lists alternative cards rather than a single card; borrow defaults to false and flex type
/// to null.
/// </summary>
public record CmDeckSlot(
    [property: JsonPropertyName("options")] List<CmDeckCard> Options,
    [property: JsonPropertyName("borrow")] bool IsBorrow = false,
    [property: JsonPropertyName("flex_type")] string? FlexType = null
);

public record CmDeckInherit(
    [property: JsonPropertyName("stat")] string Stat,
    [property: JsonPropertyName("count")] int Count
);

public record CmDeckCard(
    [property: JsonPropertyName("support_id")] int SupportId,
    [property: JsonPropertyName("limit_break")] int LimitBreak
);

/// <summary>
/// Notes uses int keys, which System.Text.Json writes as JSON property names in string form.
/// </summary>
public record CmNotableSkills(
    [property: JsonPropertyName("good")] CmStyleSkills? Good,
    [property: JsonPropertyName("bad")] CmStyleSkills? Bad,
    [property: JsonPropertyName("notes")] Dictionary<int, string>? Notes = null
);

/// <summary>
/// Holds int lists under the same five keys that CmParentRow holds as strings.
/// </summary>
public record CmStyleSkills(
    [property: JsonPropertyName("front")] List<int> Front,
    [property: JsonPropertyName("pace")] List<int> Pace,
    [property: JsonPropertyName("late")] List<int> Late,
    [property: JsonPropertyName("end")] List<int> End,
    [property: JsonPropertyName("general")] List<int> General
);

public record CmParentInfo(
    [property: JsonPropertyName("rows")] List<CmParentRow> Rows
);

public record CmParentRow(
    [property: JsonPropertyName("label")] string Label,
    [property: JsonPropertyName("front")] string Front,
    [property: JsonPropertyName("pace")] string Pace,
    [property: JsonPropertyName("late")] string Late,
    [property: JsonPropertyName("end")] string End,
    [property: JsonPropertyName("general")] string General
);

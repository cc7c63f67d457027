using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TalriTec.Common.Models;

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

public record CmDeck(
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("style")] string Style,
    [property: JsonPropertyName("note")] string Note,
    [property: JsonPropertyName("cards")] List<CmDeckCard> Cards,
    [property: JsonPropertyName("inherit")] List<CmDeckInherit>? Inherit = null,
    [property: JsonPropertyName("slots")] List<CmDeckSlot>? Slots = null
);

public record CmDeckSlot(
    [property: JsonPropertyName("options")] List<CmDeckCard> Options,
    [property: JsonPropertyName("borrow")] bool IsBorrow = false,
    [property: JsonPropertyName("flex_type")] string? FlexType = null
);

public record CmDeckInherit(
    [property: JsonPropertyName("stat")] string Stat,
    [property: JsonPropertyName("count")] int Count
);

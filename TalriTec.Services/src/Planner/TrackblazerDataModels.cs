/*
 * Records that System.Text.Json can map from snake_case JSON keys for epithets. An epithet holds
 * one reward and its requirement data: epithet name lists, race reference lists, an any-N race
 * group and condition fields.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TalriTec.Services.Planner
{
    /// <summary>
    /// The property: target puts JsonPropertyName on the generated properties rather than on the
    /// constructor parameters. Only the condition fields are marked nullable. The lists and the
    /// any-N group are declared non-nullable.
    /// </summary>
    public record TrackblazerEpithet(
        [property: JsonPropertyName("name")]  string Name,
        [property: JsonPropertyName("stars")] int Stars,
        [property: JsonPropertyName("reward")] TrackblazerReward Reward,
        [property: JsonPropertyName("required_epithets")] List<string> RequiredEpithets,
        [property: JsonPropertyName("required_epithets_one_of")] List<string> RequiredEpithetsOneOf,
        [property: JsonPropertyName("required_races")] List<TrackblazerRaceRef> RequiredRaces,
        [property: JsonPropertyName("required_races_one_of")] List<TrackblazerRaceRef> RequiredRacesOneOf,
        [property: JsonPropertyName("required_races_any_n")] TrackblazerRacesAnyN RequiredRacesAnyN,
        [property: JsonPropertyName("condition_type")] string? ConditionType,
        [property: JsonPropertyName("condition_count")] int? ConditionCount,
        [property: JsonPropertyName("condition_category")] string? ConditionCategory,
        [property: JsonPropertyName("condition_distances")] List<string> ConditionDistances,
        [property: JsonPropertyName("condition_text")] string? ConditionText
    );

    /// <summary>
    /// Only Type is non-nullable, so each reward can fill any subset of the remaining fields.
    /// </summary>
    public record TrackblazerReward(
        [property: JsonPropertyName("type")] string Type,
        [property: JsonPropertyName("amount")] int? Amount,
        [property: JsonPropertyName("stat_count")] int? StatCount,
        [property: JsonPropertyName("random")] bool? Random,
        [property: JsonPropertyName("skill")] string? Skill,
        [property: JsonPropertyName("hints")] int? Hints
    );

    /// <summary>
    /// Id is a 64-bit long, while Year is kept as a string.
    /// </summary>
    public record TrackblazerRaceRef(
        [property: JsonPropertyName("id")] long Id,
        [property: JsonPropertyName("year")] string Year
    );

    /// <summary>
    /// Pairs a Count with the list of race references it applies to.
    /// </summary>
    public record TrackblazerRacesAnyN(
        [property: JsonPropertyName("count")] int Count,
        [property: JsonPropertyName("races")] List<TrackblazerRaceRef> Races
    );
}

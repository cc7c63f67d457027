/*
 * Declares mutable classes that System.Text.Json maps to objects with fixed lowercase keys, each
 * holding lists of integers under the keys front, pace, late, end and general. Every list,
 * dictionary and nested object starts empty, so a JSON property that is absent leaves an empty
 * value instead of null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TalriTec.Services.Cm;

public sealed class CmInheritanceRowDraft
{
    [JsonPropertyName("label")] public string Label { get; set; } = "";
    [JsonPropertyName("front")] public List<int> Front { get; set; } = [];
    [JsonPropertyName("pace")] public List<int> Pace { get; set; } = [];
    [JsonPropertyName("late")] public List<int> Late { get; set; } = [];
    [JsonPropertyName("end")] public List<int> End { get; set; } = [];
    [JsonPropertyName("general")] public List<int> General { get; set; } = [];
}

public sealed class CmNotableSkillsDraft
{
    [JsonPropertyName("good")] public CmNotableSkillRowDraft Good { get; set; } = new();
    [JsonPropertyName("bad")] public CmNotableSkillRowDraft Bad { get; set; } = new();
    /// <summary>
    /// System.Text.Json writes the integer keys as JSON property-name strings and parses them back
    /// to int.
    /// </summary>
    [JsonPropertyName("notes")] public Dictionary<int, string> Notes { get; set; } = [];
}

/// <summary>
/// Uses the same five list keys as CmInheritanceRowDraft but has no label.
/// </summary>
public sealed class CmNotableSkillRowDraft
{
    [JsonPropertyName("front")] public List<int> Front { get; set; } = [];
    [JsonPropertyName("pace")] public List<int> Pace { get; set; } = [];
    [JsonPropertyName("late")] public List<int> Late { get; set; } = [];
    [JsonPropertyName("end")] public List<int> End { get; set; } = [];
    [JsonPropertyName("general")] public List<int> General { get; set; } = [];
}

using System;
using System.Collections.Generic;

namespace TalriTec.Services.Skills;

/// <summary>
/// A single condition term, made of a key, an operator string and an integer value.
/// </summary>
public readonly record struct SkillConditionTerm(string Key, string Op, int Value);

/// <summary>
/// A tag's Matches predicate decides whether a list of terms earns this group and label.
/// </summary>
public sealed record SkillTriggerTag(string Group, string Label, Func<IReadOnlyList<SkillConditionTerm>, bool> Matches);

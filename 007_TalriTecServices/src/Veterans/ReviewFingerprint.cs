namespace TalriTec.Services.Veterans;

/// <summary>Which library the Apply icon opens.</summary>
public enum ReviewIconKind { Factor, Skill }

/// <summary>Icon displayed next to an Apply choice — Id is the pooled resource id (factorId for a
/// Factor, skillId for a Skill).</summary>
public readonly record struct ReviewIcon(ReviewIconKind Kind, int Id);

/// <summary>One labelled Apply action, with an optional icon.</summary>
public record ReviewChoice(string Label, Action Apply, ReviewIcon? Icon = null);

namespace TalriTec.Services.Veterans;

/// <summary>Icon displayed next to an Apply choice — Id is the pooled resource id (cardId for a
/// Card, skillId for a Skill, supportId for a Support).</summary>
public readonly record struct ReviewIcon(ReviewIconKind Kind, int Id);

/// <summary>One labelled Apply action, with an optional icon.</summary>
public record ReviewChoice(string Label, Action Apply, ReviewIcon? Icon = null);

namespace TalriTec.Services.Track;

/// <summary>A stretch of a course, in metres from the start.</summary>
public readonly record struct MetreInterval(double Start, double End);

/// <summary>
/// Where a skill can fire on a course: the stretches, the race-state conditions left unplaced,
/// the conditions not understood, and whether any condition was tied to a place on the course.
/// </summary>
public record SkillActivation(
    IReadOnlyList<MetreInterval> Stretches, IReadOnlyList<string> Others, IReadOnlyList<string> Unknowns, bool Positional);

namespace TalriTec.Common.Models;

/// <summary>
/// Version of the screenshot model.
/// </summary>
public static class ScreenshotContract
{
    /// <summary>
    /// Bump this when the screenshot model changes shape, so readers can tell old data from new.
    /// </summary>
    public const int Version = 2;
}

// Spark chip category.
public enum SparkKind
{
    /// <summary>
    /// Starts at 1, so a default of 0 matches no category.
    /// </summary>
    Stat = 1,
    Aptitude = 2,
    Unique = 3,
    Skill = 4,
    Race = 5,
    Scenario = 6,
    Limited = 7,
}

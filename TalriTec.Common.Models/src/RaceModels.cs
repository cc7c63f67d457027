namespace TalriTec.Common.Models;

public class UmaRace
{
    public long Id { get; set; }
    public string? Name { get; set; }
    /// <summary>
    /// 100, 200 and 300 are G1, G2 and G3.
    /// </summary>
    public long Grade { get; set; }
    public string GradeLabel { get; set; } = "";
    public string Ground { get; set; } = "";
    public int Distance { get; set; }
    public string Direction { get; set; } = "";
    public string? TrackName { get; set; }
    public string TrackNameShort { get; set; } = "";
}

public class UmaScenario
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
}

/// <summary>
/// A spark (inheritance factor) group. <see cref="SkillId"/> is the skill a skill spark hints.
/// </summary>
public class UmaSpark
{
    public int GroupId { get; set; }
    public string Name { get; set; } = "";
    public string Description { get; set; } = "";
    public SparkKind Kind { get; set; }
    public int? SkillId { get; set; }
}

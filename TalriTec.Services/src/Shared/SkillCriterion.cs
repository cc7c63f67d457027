namespace TalriTec.Services.Shared;

/// <summary>One skill a browse filter asks for, and where the skill must come from.</summary>
public sealed class SkillCriterion
{
    public int SkillId { get; set; }
    public string SkillName { get; set; } = "";
    public SkillSourceFilter Source { get; set; }
}

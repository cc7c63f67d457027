namespace TalriTec.Services.Skills;

public enum SkillChangeKind
{
    Added,
    Removed,
    Modified,
}

public enum SkillMechanicsView
{
    /// <summary>
    /// Simple is the default value of the mechanics view.
    /// </summary>
    Simple,
    Detailed,
    Combined,
}

public enum SkillSort
{
    Name,
    Rarity,
    Type,
    Category,
    Newest,
}

public enum SkillTier
{
    All,
    White,
    Gold,
    Unique,
}

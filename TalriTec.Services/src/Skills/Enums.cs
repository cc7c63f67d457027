/*
 * Option sets naming skill change kinds, skill sort orders and tier filters.
 */
namespace TalriTec.Services.Skills;

public enum SkillChangeKind
{
    Added,
    Removed,
    Modified,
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

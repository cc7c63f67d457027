namespace TalriTec.Common.Models;

public enum SkillCharSourceType
{
    /// <summary>
    /// Explicit numbers keep stored values stable if members are reordered.
    /// </summary>
    Innate = 0,
    Event = 1,
    Awakening = 2,
    Unique = 3,
}

public enum SkillDiffStatus
{
    Unchanged = 0,
    Changed = 1,
    New = 2,
}

public enum SkillKind
{
    Other = 0,
    Speed = 1,
    Acceleration = 2,
    Recovery = 3,
    Debuff = 4,
}

public enum SkillSupportSourceType
{
    Hint = 0,
    Event = 1,
}

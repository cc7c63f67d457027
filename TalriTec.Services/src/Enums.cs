/*
 * Two small enums whose first member, None, is their default value.
 */
namespace TalriTec.Services;

public enum SkillNote
{
    None,
    AlwaysActive,
}

public enum UniqueControlKind
{
    None,
    Stepper,
    Slider,
    Note,
}

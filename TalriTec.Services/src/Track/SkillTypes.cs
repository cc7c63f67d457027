/*
 * Sorts a set of integer effect codes into one SkillType by fixed priority, then maps each type to
 * a hex colour string and a lowercase name, with Utility as the fallback.
 */
namespace TalriTec.Services.Track;

public static class SkillTypes
{
    public static SkillType Classify(IEnumerable<int> effectTypes)
    {
        // Materialises the input once, because up to four checks below scan it.
        var effects = effectTypes as IReadOnlyCollection<int> ?? effectTypes.ToList();
        // The first matching check wins, so {1, 9} classifies as Recovery, not Speed.
        if (effects.Any(type => type is 13 or 14))
        {
            return SkillType.Debuff;
        }

        if (effects.Contains(9))
        {
            return SkillType.Recovery;
        }

        if (effects.Contains(31))
        {
            return SkillType.Acceleration;
        }

        if (effects.Any(type => type == 1 || type is 21 or 22 or 27))
        {
            return SkillType.Speed;
        }

        // An empty input also lands here.
        return SkillType.Utility;
    }

    public static string Color(SkillType type) => type switch
    {
        SkillType.Speed => "#185FA5",
        SkillType.Acceleration => "#C15E10",
        SkillType.Recovery => "#3B6D11",
        SkillType.Debuff => "#A32D2D",
        _ => "#534AB7",
    };

    public static string Name(SkillType type) => type switch
    {
        SkillType.Speed => "speed",
        SkillType.Acceleration => "acceleration",
        SkillType.Recovery => "recovery",
        SkillType.Debuff => "debuff",
        _ => "utility",
    };
}

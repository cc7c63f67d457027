namespace TalriTec.Services.Skills;

/// <summary>Tier accents: css gradients for card frames and css backgrounds for filter dots.</summary>
public static class SkillTierVisuals
{
    /// <summary>Rarity 1 is white, rarity 2 is gold, anything else is unique.</summary>
    public static SkillTier From(int rarity) => rarity switch
    {
        1 => SkillTier.White,
        2 => SkillTier.Gold,
        _ => SkillTier.Unique,
    };

    /// <summary>User-facing tier name.</summary>
    public static string Label(SkillTier tier) => tier switch
    {
        SkillTier.White => "White",
        SkillTier.Gold => "Gold",
        SkillTier.Unique => "Unique",
        _ => "All",
    };

    /// <summary>Border gradient for a tier card.</summary>
    public static string Frame(SkillTier tier) => tier switch
    {
        SkillTier.Gold => "linear-gradient(145deg,#FFE082,#FFB300,#FF8F00)",
        SkillTier.Unique => "conic-gradient(from 210deg,#FF5F6D,#FFC371,#3CE0A0,#2196F3,#9B5DE5,#FF5F6D)",
        _ => "linear-gradient(145deg,#ECEFF1,#B0BEC5)",
    };

    /// <summary>Filter-bar dot as a CSS background, either a colour or a gradient.</summary>
    public static string Dot(SkillTier tier) => tier switch
    {
        SkillTier.Gold => "#FFB300",
        SkillTier.Unique => "linear-gradient(135deg,#FF5F6D,#2196F3,#9B5DE5)",
        SkillTier.White => "#B0BEC5",
        _ => "transparent",
    };
}

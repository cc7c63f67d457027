/*
 * Maps game values to image paths relative to the asset root, each through a fixed switch. Enum
 * values without a case give an empty string. Card rarity is the exception and falls back to the R
 * frame, and grade letters fall back to index 00.
 */
using TalriTec.Common.Models;
using TalriTec.Services.Training;
using TalriTec.Services.Veterans;

namespace TalriTec.Services;

/// <summary>
/// Asset-relative icon paths.
/// </summary>
public static class UmaIcons
{
    /// <summary>
    /// Megaphone kinds without a case, including any out-of-range enum value, return an empty path.
    /// </summary>
    public static string MegaphoneIcon(MantMegaphone megaphone) => megaphone switch
    {
        MantMegaphone.Coaching => "img/icons/mant_items/megaphone_20.png",
        MantMegaphone.Motivating => "img/icons/mant_items/megaphone_40.png",
        MantMegaphone.Empowering => "img/icons/mant_items/megaphone_60.png",
        _ => "",
    };

    /// <summary>
    /// Only the four listed facilities have an ankle weight image; any other facility gives an
    /// empty string.
    /// </summary>
    public static string AnkleWeightIcon(TrainingType facility) => facility switch
    {
        TrainingType.Speed => "img/icons/mant_items/ankle_spd.png",
        TrainingType.Stamina => "img/icons/mant_items/ankle_stam.png",
        TrainingType.Power => "img/icons/mant_items/ankle_pow.png",
        TrainingType.Guts => "img/icons/mant_items/ankle_guts.png",
        _ => "",
    };

    public static string SupportType(SupportCardType type) => type switch
    {
        SupportCardType.Speed => "img/icons/card_type_spd.png",
        SupportCardType.Stamina => "img/icons/card_type_stam.png",
        SupportCardType.Power => "img/icons/card_type_pwr.png",
        SupportCardType.Guts => "img/icons/card_type_gut.png",
        SupportCardType.Wit => "img/icons/card_type_wit.png",
        SupportCardType.Friend => "img/icons/card_type_pal.png",
        SupportCardType.Group => "img/icons/card_type_grp.png",
        _ => "",
    };

    public static string CardFrame(int rarity) => rarity switch
    {
        2 => "img/icons/card_frame_sr.png",
        3 => "img/icons/card_frame_ssr.png",
        // R and any unknown value share the base frame
        _ => "img/icons/card_frame_r.png",
    };

    public static string LimitBreakPip(bool filled) => filled
        ? "img/icons/lb_on.png"
        : "img/icons/lb_off.png";

    /// <summary>
    /// Null or blank input is treated as G, and the letter is trimmed and upper-cased first, so " a
    /// " selects index 6; unrecognised letters also land on 0.
    /// </summary>
    public static string Grade(string? grade)
    {
        int index = (string.IsNullOrWhiteSpace(grade) ? "G" : grade.Trim().ToUpperInvariant()) switch
        {
            "S" => 7,
            "A" => 6,
            "B" => 5,
            "C" => 4,
            "D" => 3,
            "E" => 2,
            "F" => 1,
            _ => 0,
        };
        // The :00 format pads to two digits, so S becomes _07.png and G becomes _00.png.
        return $"img/icons/aptitudes/utx_ico_statusrank_{index:00}.png";
    }

    /// <summary>
    /// Both rank icons take their number from VeteranRanks.SpriteIndex, padded to two digits, and
    /// differ only in folder and file prefix.
    /// </summary>
    public static string RatingBadge(int rank) =>
        $"img/icons/rating/uma/utx_txt_rank_{VeteranRanks.SpriteIndex(rank):00}.png";

    public static string StatRank(int rank) =>
        $"img/icons/rating/stat/utx_ico_statusrank_{VeteranRanks.SpriteIndex(rank):00}.png";
}

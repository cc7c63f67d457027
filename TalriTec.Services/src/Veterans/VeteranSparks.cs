namespace TalriTec.Services.Veterans;

public static class VeteranSparks
{
    /// <summary>Abbreviated spark names, enough to keep a lineage column narrow.</summary>
    public static string ShortLabel(string key) => key switch
    {
        "Speed" => "Spd",
        "Stamina" => "Sta",
        "Power" => "Pwr",
        "Wisdom" => "Wit",
        _ => key
    };

    /// <summary>
    /// Icon for a stat or running style key.
    /// Empty for an unknown key rather than a broken image.
    /// </summary>
    public static string Icon(string key) => key switch
    {
        "Speed" => "img/icons/card_type_spd.png",
        "Stamina" => "img/icons/card_type_stam.png",
        "Power" => "img/icons/card_type_pwr.png",
        "Guts" => "img/icons/card_type_gut.png",
        "Wisdom" => "img/icons/card_type_wit.png",
        "Front" => "img/icons/runstyle/runstyle_front.png",
        "Pace" => "img/icons/runstyle/runstyle_pace.png",
        "Late" => "img/icons/runstyle/runstyle_late.png",
        "End" => "img/icons/runstyle/runstyle_end.png",
        _ => "",
    };
}

namespace TalriTec.Services.Cm;

/// <summary>Display names, keys and sprites shared by the CM pages.</summary>
public static class CmFormatters
{
    /// <summary>Running styles in page order: the code stored on decks and aces, and its label.</summary>
    public static readonly IReadOnlyList<(string Code, string Label)> Styles =
        [("front", "Front"), ("pace", "Pace"), ("late", "Late"), ("end", "End")];

    /// <summary>The five stats in sheet order: the stat's name, and the sprite file that labels it.</summary>
    public static readonly IReadOnlyList<(string Name, string Icon)> Stats =
    [
        ("Speed", "card_type_spd.png"), ("Stamina", "card_type_stam.png"), ("Power", "card_type_pwr.png"),
        ("Guts", "card_type_gut.png"), ("Wit", "card_type_wit.png"),
    ];

    /// <summary>Stat colours, in sheet order.</summary>
    public static readonly IReadOnlyList<string> StatColors = ["#378ADD", "#E24B4A", "#EF9F27", "#D85A30", "#639922"];

    /// <summary>The stat keys factor sheets store, in sheet order.</summary>
    public static readonly IReadOnlyList<string> StatKeys = ["spd", "sta", "pwr", "guts", "wit"];

    /// <summary>Sheet position of a stat given by key or name, ignoring case; -1 when unknown.</summary>
    public static int StatIndex(string? stat)
    {
        for (var index = 0; index < StatKeys.Count; index++)
        {
            if (string.Equals(StatKeys[index], stat, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Stats[index].Name, stat, StringComparison.OrdinalIgnoreCase))
                return index;
        }
        return -1;
    }

    /// <summary>Picker label for a course, for example "Nakayama Turf 2500m (Long)".</summary>
    public static string TrackLabel(CmTrackFacts facts) =>
        $"{facts.Venue} {facts.SurfaceName} {facts.DistanceMeters}m ({facts.DistanceCategory})";
}

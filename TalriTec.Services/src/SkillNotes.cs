/*
 * Maps a skill note to a CSS colour and a label. Only AlwaysActive gets a visible colour and text.
 */
namespace TalriTec.Services;

/// <summary>Colour and wording for support skill activation notes.</summary>
public static class SkillNotes
{
    public static string Color(SkillNote note) => note switch
    {
        SkillNote.AlwaysActive => "var(--mud-palette-secondary)",
        _ => "transparent"
    };

    public static string Label(SkillNote note) => note switch
    {
        SkillNote.AlwaysActive => "always active",
        _ => ""
    };
}

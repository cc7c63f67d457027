namespace TalriTec.Services.Skills;

/// <summary>
/// Readability level used by editor and comparison lists.
/// Full is the richest dev-oriented text, Simple is the shortest user-facing label, Detailed is the raw schema string.
/// </summary>
public enum SkillMechanicsView
{
    Full,
    Simple,
    Detailed,
}

public static class SkillMechanicsViewText
{
    public static string Condition(string text, string raw, SkillMechanicsView view) => view switch
    {
        SkillMechanicsView.Simple => text.Length > 0 ? text : raw,
        SkillMechanicsView.Detailed => raw,
        _ => text.Length > 0 ? text + " · " + raw : raw,
    };
}

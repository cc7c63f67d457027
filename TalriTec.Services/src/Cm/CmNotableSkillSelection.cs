/*
 * Holds one chosen skill with its good-or-bad side, its column and a note.
 */
namespace TalriTec.Services.Cm;

public sealed record CmNotableSkillSelection(
    int SkillId,
    bool IsGood,
    string ColumnName,
    string Note)
{
    public string ContextLabel => (IsGood ? "Good" : "Bad") + " · " + ColumnName;
}

using TalriTec.Common.Models;

namespace TalriTec.Services.Veterans;

/// <summary>
/// Keeps the saved skill list a ladder per family rather than a flat set of
/// names, so a character has one entry per skill tree.
/// </summary>
public static class VeteranSkillEdits
{
    /// <summary>
    /// The recorded list with one more skill added: any earlier ring of the
    /// same tree is replaced rather than kept alongside, and the new one
    /// lands at the end so a fresh entry reads as the latest edit.
    /// </summary>
    public static IReadOnlyList<int> Record(IReadOnlyList<int> recorded, int skillId, IReadOnlyDictionary<int, UmaSkillSummary> skills)
    {
        // An unknown skill has an empty ladder, so only exact duplicates of it are removed.
        HashSet<int> ladder = skills.TryGetValue(skillId, out UmaSkillSummary? skill) ? skill.VariantIds.ToHashSet() : [];

        List<int> next = new();
        // This drops every other ring of the tree and any earlier copy of the same id, so the
        // skill appears once, last.
        next.AddRange(recorded.Where(id => id != skillId && !ladder.Contains(id)));
        next.Add(skillId);
        return next.AsReadOnly();
    }
}

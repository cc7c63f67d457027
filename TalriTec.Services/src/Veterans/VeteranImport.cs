using TalriTec.Abstractions;
using TalriTec.Common.Models;

namespace TalriTec.Services.Veterans;

public static class VeteranImport
{
    /// <summary>
    /// Applies a screenshot to a veteran and, when parents were read and none
    /// are set yet, links each to an existing lineage entry or creates one.
    /// </summary>
    public static async Task<Veteran> ApplyAsync(VeteranState state, Veteran uma, ScreenshotResult result,
        IReadOnlyDictionary<int, UmaSkillSummary>? skills)
    {
        Veteran applied = ScreenshotApply.To(uma, result, skills);
        // Leave the veteran as applied when the screenshot read no parents, or when any parent
        // slot is already filled.
        if (!result.Fields.HasFlag(ScreenshotFields.Parents) || !applied.ParentIds.All(string.IsNullOrEmpty))
        {
            return applied;
        }

        List<string> ids = [];
        // Only two parent slots exist, so any extra parents read are ignored.
        foreach (ParentImport parent in result.Parents.Take(Veteran.ParentSlots))
        {
            Veteran? found = state.FindLineage(parent.CardId, parent.Sparks);
            // A parent that can't be matched or created becomes an empty slot.
            ids.Add(found?.Id ?? await state.CreateLineageAsync(parent.CardId, parent.Sparks) ?? "");
        }

        // Pad to exactly two slots so ParentIds always has two entries, even when fewer parents
        // were read.
        while (ids.Count < Veteran.ParentSlots)
        {
            ids.Add("");
        }

        return applied with { ParentIds = ids };
    }
}

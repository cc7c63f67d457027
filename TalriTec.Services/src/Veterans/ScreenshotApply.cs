using TalriTec.Abstractions;
using TalriTec.Common.Models;

namespace TalriTec.Services.Veterans;

/// <summary>
/// Fills the fields a reading produced into a veteran that already exists. Creating a new
/// one is registration's job, so this server leaves the identity, the lineage and the
/// event-reward slot alone. Each field follows the switch it was read under, and switches
/// that did not fire keep what is there.
/// </summary>
public static class ScreenshotApply
{
    /// <returns>The changed veteran, or the same one when the reading changed nothing.</returns>
    public static Veteran To(Veteran uma, ScreenshotResult result, IReadOnlyDictionary<int, UmaSkillSummary> skills)
    {
        // Records are replaced with `with` copies, so the input veteran is returned untouched when
        // no switch fires or every read value is rejected.
        var changed = uma;

        // A zero or negative card id or rating is treated as not read, so it never overwrites a
        // stored value even under a fired switch.
        if (result.Fields.HasFlag(ScreenshotFields.Card) && result.CardId > 0)
        {
            changed = changed with { CardId = result.CardId };
        }
        if (result.Fields.HasFlag(ScreenshotFields.Rating) && result.Rating > 0)
        {
            changed = changed with { Rating = result.Rating };
        }
        if (result.Fields.HasFlag(ScreenshotFields.Stats))
        {
            changed = changed with { Stats = result.Stats };
        }
        if (result.Fields.HasFlag(ScreenshotFields.Build))
        {
            // Grades merge track by track from the current build; a blank grade for a track leaves
            // the stored grade in place instead of clearing it.
            var build = changed.Build;
            foreach (var track in VeteranBuild.Names)
            {
                var grade = result.Build.GradeOf(track);
                if (!string.IsNullOrWhiteSpace(grade))
                {
                    build = build.With(track, grade);
                }
            }
            changed = changed with { Build = build };
        }
        if (result.Fields.HasFlag(ScreenshotFields.Skills) && result.SkillIds.Count > 0)
        {
            // Each read skill goes through the same edit path a manual add uses, applied in
            // reading order onto the existing list.
            var ids = changed.SkillIds;
            foreach (var id in result.SkillIds)
            {
                ids = VeteranSkillEdits.Record(ids, id, skills);
            }
            changed = changed with { SkillIds = ids };
        }
        // An empty deck counts as not read, so a fired switch with no cards keeps the stored deck.
        if (result.Fields.HasFlag(ScreenshotFields.Deck) && result.Deck.Count > 0)
        {
            changed = changed with { Deck = result.Deck };
        }
        if (result.Fields.HasFlag(ScreenshotFields.Record))
        {
            // The screen reports the unique wins as one combined count, so the split the
            // veteran already holds is kept rather than reset to zero.
            changed = changed with { Record = result.Record with { UniqueG1Wins = changed.Record.UniqueG1Wins } };
        }
        if (result.Fields.HasFlag(ScreenshotFields.Sparks) && result.Sparks is not null)
        {
            changed = changed with { Sparks = result.Sparks };
        }

        return changed;
    }
}

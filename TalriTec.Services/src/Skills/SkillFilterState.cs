using TalriTec.Common.Models;
using TalriTec.Services.Shared;

namespace TalriTec.Services.Skills;

/// <summary>Skill filter settings. Source flags are "include these", not a single exclusive mode,
/// and start on so that an unconfigured filter matches everything.</summary>
public sealed class SkillFilterState
{
    /// <summary>
    /// These sets are exposed read-only and changed in place, so callers holding a reference see
    /// edits and Clear without re-reading the property.
    /// </summary>
    public HashSet<SkillKind> Kinds { get; } = new();
    public SkillTier Tier { get; set; } = SkillTier.All;
    /// <summary>
    /// Empty means no change-status filter. Clear leaves it alone and only ClearAll empties it.
    /// </summary>
    public HashSet<SkillDiffStatus> ChangeStatuses { get; } = new();

    /// <summary>Whether skills acquirable through events are shown. On by default.</summary>
    public bool IncludeEvent { get; set; } = true;

    /// <summary>Whether character-exclusive skills are shown. On by default.</summary>
    public bool IncludeCharacterExclusive { get; set; } = true;

    /// <summary>
    /// Holds tag labels, compared against SkillTriggerTags.All by exact label.
    /// </summary>
    public HashSet<string> TriggerTags { get; } = new();
    public SkillMatchMode TriggerMatch { get; set; } = SkillMatchMode.Any;

    /// <summary>Number of source and trigger filters that narrow the result.</summary>
    public int ActiveCount =>
        (IncludeEvent ? 0 : 1)
        + (IncludeCharacterExclusive ? 0 : 1)
        + TriggerTags.Count;

    /// <summary>Resets the source flags and trigger tags. Kind, Tier and change status are not
    /// part of "Clear"; <see cref="ClearAll"/> resets them as well.</summary>
    public void Clear()
    {
        // Defaults are restored here rather than from a new instance because callers keep
        // references to the same sets.
        IncludeEvent = true;
        IncludeCharacterExclusive = true;
        TriggerTags.Clear();
        TriggerMatch = SkillMatchMode.Any;
    }

    /// <summary>Every filter back to its default.</summary>
    public void ClearAll()
    {
        // Clear runs last and covers the source flags and triggers, so they are not reset twice
        // here.
        Tier = SkillTier.All;
        Kinds.Clear();
        ChangeStatuses.Clear();
        Clear();
    }

    /// <summary>
    /// The copy gets only what CopyFrom carries. Its Kind, Tier and change-status values stay at
    /// their constructor defaults.
    /// </summary>
    public SkillFilterState Clone()
    {
        var copy = new SkillFilterState();
        copy.CopyFrom(this);
        return copy;
    }

    /// <summary>
    /// Copies only the fields that Clear resets: source flags, trigger tags and match mode. Kinds,
    /// Tier and ChangeStatuses on this instance are left as they were.
    /// </summary>
    public void CopyFrom(SkillFilterState other)
    {
        IncludeEvent = other.IncludeEvent;
        IncludeCharacterExclusive = other.IncludeCharacterExclusive;
        // Tags are cleared and re-added instead of swapping the set, because TriggerTags has no
        // setter.
        TriggerTags.Clear();
        foreach (var tag in other.TriggerTags)
        {
            TriggerTags.Add(tag);
        }

        TriggerMatch = other.TriggerMatch;
    }
}

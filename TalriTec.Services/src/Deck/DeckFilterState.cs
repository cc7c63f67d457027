using TalriTec.Common.Models;
using TalriTec.Services.Shared;

namespace TalriTec.Services.Deck;

/// <summary>
/// All deck-builder filter pane inputs (folded together so the filter call is one argument).
/// </summary>
public sealed class DeckFilterState
{
    public string Search { get; set; } = "";
    public HashSet<int> Rarities { get; } = [];
    public HashSet<SupportCardType> Types { get; } = [];
    public List<StatConstraint> StatConstraints { get; } = [];
    public List<SkillCriterion> SkillCriteria { get; } = [];
    public SkillMatchMode SkillMatch { get; set; } = SkillMatchMode.All;
    public bool OwnedOnly { get; set; }

    /// <summary>How many filter groups are active.
    /// OwnedOnly counts as one group.</summary>
    public int ActiveCount =>
        Rarities.Count + Types.Count + StatConstraints.Count + SkillCriteria.Count
        + (OwnedOnly ? 1 : 0);

    /// <summary>True if match-reason badges should be shown on card thumbnails.</summary>
    public bool HasMatchReasons => StatConstraints.Count > 0 || SkillCriteria.Count > 0;

    public void Clear()
    {
        Rarities.Clear();
        Types.Clear();
        StatConstraints.Clear();
        SkillCriteria.Clear();
        SkillMatch = SkillMatchMode.All;
        OwnedOnly = false;
    }

    /// <summary>Deep-copy the state.</summary>
    public DeckFilterState Clone()
    {
        // CopyFrom sets SkillMatch again, so the initializer here has no lasting effect.
        var c = new DeckFilterState { SkillMatch = SkillMatch };
        c.CopyFrom(this);
        return c;
    }

    /// <summary>Replace this state's contents with another's without
    /// replacing the collection references.</summary>
    public void CopyFrom(DeckFilterState other)
    {
        // Each set and list is cleared before refilling, so the result equals other rather than
        // merging with it, and holders of the existing collection references see the new contents.
        Rarities.Clear();
        foreach (var r in other.Rarities) Rarities.Add(r);

        Types.Clear();
        foreach (var t in other.Types) Types.Add(t);

        StatConstraints.Clear();
        // New instances are made so that editing a copy's constraints leaves the source's
        // untouched.
        foreach (var c in other.StatConstraints)
            StatConstraints.Add(new StatConstraint { TypeId = c.TypeId, Name = c.Name, MinValue = c.MinValue, AnyNonZero = c.AnyNonZero });

        SkillCriteria.Clear();
        // Skill criteria are copied field by field for the same reason.
        foreach (var s in other.SkillCriteria)
            SkillCriteria.Add(new SkillCriterion { SkillId = s.SkillId, SkillName = s.SkillName, Source = s.Source });

        SkillMatch = other.SkillMatch;
        OwnedOnly = other.OwnedOnly;
    }
}

/*
 * Holds one skill as an immutable record: positional values give identity, text, icon, rarity and
 * cost, and init-only properties add kind, ownership, conditions, effects, change status and
 * variant ids.
 */
namespace TalriTec.Common.Models;

public record UmaSkillSummary(
    int Id,
    string Name,
    string Description,
    int IconId,
    string IconColor,
    int Rarity,
    int Cost)
{
    public SkillKind Kind { get; init; }

    public int Category { get; init; }

    public bool IsUnique { get; init; }

    /// <summary>
    /// The list properties start as empty collections, so a record built without setting them reads
    /// as empty rather than null.
    /// </summary>
    public IReadOnlyList<string> OwnerNames { get; init; } = [];

    public bool HasEvent { get; init; }

    public bool IsCharacterExclusive { get; init; }

    public IReadOnlyList<string> Conditions { get; init; } = [];

    public IReadOnlyList<string> Effects { get; init; } = [];

    public SkillDiffStatus ChangeStatus { get; init; }

    public IReadOnlyList<int> VariantIds { get; init; } = [];
}

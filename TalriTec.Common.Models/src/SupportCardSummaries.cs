namespace TalriTec.Common.Models;

public record UmaSupportCardSummary(int SupportId, int CharId, string CharName, string Title, int Rarity, SupportCardType Type)
{
    public IReadOnlyList<UmaSupportEffectSummary> Effects { get; init; } = [];
    public bool IsGlobal { get; init; }
    public DateOnly? ReleasedAt { get; init; }
}

/// <summary>
/// One effect type's totals: <see cref="MaxValue"/> at the last limit break, and one total per
/// limit break in <see cref="ValuesByLimitBreak"/>.
/// </summary>
public record UmaSupportEffectSummary(int TypeId, string Name, int MaxValue)
{
    public IReadOnlyList<int> ValuesByLimitBreak { get; init; } = [];

    /// <summary>
    /// Out-of-range steps clamp; an empty list gives <see cref="MaxValue"/>.
    /// </summary>
    public int ValueAt(int limitBreak) =>
        ValuesByLimitBreak.Count == 0 ? MaxValue : ValuesByLimitBreak[Math.Clamp(limitBreak, 0, ValuesByLimitBreak.Count - 1)];
}

public record UmaSupportCardDetail(
    UmaSupportCard Support,
    IReadOnlyList<UmaCharacterCardSummary> CharacterCards,
    IReadOnlyList<UmaSupportCardSummary> OtherSupports,
    IReadOnlyList<UmaSkillSummary> Skills);

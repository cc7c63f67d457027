namespace TalriTec.Services.Veterans;

/// <summary>
/// One fuzzy-matched skill name. 0 id = a row was found but the name is
/// unreadable.
/// </summary>
/// <param name="SkillId">0 = deliberately unresolved.</param>
/// <param name="Name">Canonical name (display only); null when unresolved.</param>
/// <param name="Rarity">0 when unclassified.</param>
public record MatchedSkill(
    int SkillId,
    string? Name,
    MatchQuality Quality,
    string ReadText,
    ReadSource? Source = null,
    int Rarity = 0)
{
    public bool Resolved => SkillId > 0;
}

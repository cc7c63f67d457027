using TalriTec.Common.Models;

namespace TalriTec.Services.Skills;

/// <summary>Groups character-owned skill catalogs by source slot (unique, special, rare, normal).</summary>
public record CharSkillSourceGroup(
    int CardId,
    string CharacterName,
    IReadOnlyList<SkillCharSourceType> SourceTypes);

/// <summary>Groups support-card skill catalogs by support slot (unique, inheritable, others).</summary>
public record SupportSkillSourceGroup(
    int SupportId,
    string CharacterName,
    string CardTitle,
    IReadOnlyList<SkillSupportSourceType> SourceTypes);

using TalriTec.Common.Models;

namespace TalriTec.Abstractions;

/// <summary>
/// Typed access to the game dataset catalogs.
/// </summary>
public interface IUmaDataClient
{
    /// <summary>
    /// Character-card summaries.
    /// </summary>
    Task<IReadOnlyList<UmaCharacterCardSummary>> GetCharacterCardsAsync();

    /// <summary>
    /// Every character entry. Differs from
    /// <see cref="GetCharacterCardsAsync"/> in shape and content.
    /// </summary>
    Task<IReadOnlyList<UmaCharacter>> GetCharactersAsync();

    /// <summary>
    /// One card's full detail.
    /// </summary>
    Task<UmaCharacterCardDetail> GetCharacterCardAsync(int cardId);

    /// <summary>
    /// The skill catalog as summaries.
    /// </summary>
    Task<IReadOnlyList<UmaSkillSummary>> GetSkillsAsync();

    /// <summary>
    /// One skill in full, compared with its <see cref="UmaSkillSummary"/>.
    /// </summary>
    Task<UmaSkill> GetSkillAsync(int id);

    /// <summary>
    /// The diff for one skill.
    /// </summary>
    Task<SkillDiff> GetSkillDiffAsync(int id);

    /// <summary>
    /// Support-card summaries.
    /// </summary>
    Task<IReadOnlyList<UmaSupportCardSummary>> GetSupportsAsync();

    /// <summary>
    /// Every support-card entry in full. Differs from
    /// <see cref="GetSupportsAsync"/> in shape (full entry vs. summary).
    /// </summary>
    Task<IReadOnlyList<UmaSupportCard>> GetSupportsFullAsync();

    /// <summary>
    /// One support's full detail.
    /// </summary>
    Task<UmaSupportCardDetail> GetSupportAsync(int supportId);

    /// <summary>
    /// The full race catalog.
    /// </summary>
    Task<IReadOnlyList<UmaRace>> GetRacesAsync();

    /// <summary>
    /// Career events for one character card.
    /// </summary>
    Task<IReadOnlyList<UmaCareerEvent>> GetCareerEventsForCardAsync(int cardId);

    /// <summary>
    /// Support events for one support id.
    /// </summary>
    Task<IReadOnlyList<UmaCareerEvent>> GetSupportEventsAsync(int supportId);

    /// <summary>
    /// Same shape as <see cref="GetCareerEventsForCardAsync"/> but without
    /// the per-card filter.
    /// </summary>
    Task<IReadOnlyList<UmaCareerEvent>> GetAllCareerEventsAsync();

    /// <summary>
    /// The full support-event catalog.
    /// </summary>
    Task<IReadOnlyList<UmaCareerEvent>> GetAllSupportEventsAsync();

    /// <summary>
    /// The full scenario-event catalog.
    /// </summary>
    Task<IReadOnlyList<UmaCareerEvent>> GetAllScenarioEventsAsync();

    /// <summary>
    /// The scenario index.
    /// </summary>
    Task<IReadOnlyList<UmaScenario>> GetScenariosAsync();

    /// <summary>
    /// The spark catalog.
    /// </summary>
    Task<IReadOnlyList<UmaSpark>> GetSparksAsync();

    /// <summary>
    /// Dataset metadata and row counts.
    /// </summary>
    Task<UmaDatasetCounts> GetCountsAsync();
}

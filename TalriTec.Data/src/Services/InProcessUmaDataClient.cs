/*
 * Answers every IUmaDataClient request synchronously from the injected services and repositories,
 * wrapping each result in an already completed task with Task.FromResult. Most methods pass
 * straight through to one service call or one repository GetAll or GetById. Skill summaries are
 * built once and tagged with their change status from skillDiffs. Event lookups for a card or
 * support first resolve that card to get its character ID, then filter the full event list.
 * Dataset counts combine totals from three repositories with counts of global-only cards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using TalriTec.Abstractions;
using TalriTec.Common.Models;
using TalriTec.Data.Repositories;
using TalriTec.Data.Support;

namespace TalriTec.Data.Services;

/// <summary>
/// In-process data client that answers the UI straight from the repositories and services.
/// </summary>
public sealed class InProcessUmaDataClient(
    ICharacterService characters,
    ISupportService supports,
    IReadRepository<int, UmaSkill> skills,
    IReadRepository<long, UmaRace> races,
    IReadRepository<int, UmaCharacter> charactersRepository,
    IReadRepository<int, UmaCharacterCard> characterCards,
    IReadRepository<int, UmaSupportCard> supportCards,
    IReadRepository<long, UmaCareerEvent> careerEvents,
    [FromKeyedServices("support")] IReadRepository<long, UmaCareerEvent> supportEvents,
    [FromKeyedServices("scenario")] IReadRepository<long, UmaCareerEvent> scenarioEvents,
    IReadRepository<int, UmaScenario> scenarios,
    IReadRepository<int, UmaSpark> sparks,
    ISkillDiffService skillDiffs)
    : IUmaDataClient
{
    // Built on first use; each summary carries the skill's change status.
    private readonly Lazy<IReadOnlyList<UmaSkillSummary>> skillSummaries = new(
        () => skills.GetAll().Select(skill => skill.ToSummary() with
            { ChangeStatus = skillDiffs.GetStatus(skill.Id) }).ToList());

    public Task<IReadOnlyList<UmaCharacterCardSummary>> GetCharacterCardsAsync() => Task.FromResult(characters.GetCardSummaries());
    public Task<IReadOnlyList<UmaCharacter>> GetCharactersAsync() => Task.FromResult(charactersRepository.GetAll());
    public Task<UmaCharacterCardDetail?> GetCharacterCardAsync(int cardId) => Task.FromResult(characters.GetCardDetail(cardId));

    /// <summary>
    /// The first call builds the list, asking skillDiffs for every skill's status and so loading
    /// the baseline then; every later call returns that same cached list.
    /// </summary>
    public Task<IReadOnlyList<UmaSkillSummary>> GetSkillsAsync() => Task.FromResult(skillSummaries.Value);
    public Task<UmaSkill?> GetSkillAsync(int id) => Task.FromResult(skills.GetById(id));
    public Task<SkillDiff> GetSkillDiffAsync(int id) => Task.FromResult(skillDiffs.GetDiff(id));

    public Task<IReadOnlyList<UmaSupportCardSummary>> GetSupportsAsync() => Task.FromResult(supports.GetSummaries());
    public Task<IReadOnlyList<UmaSupportCard>> GetSupportsFullAsync() => Task.FromResult(supports.GetAllFull());
    public Task<UmaSupportCardDetail?> GetSupportAsync(int supportId) => Task.FromResult(supports.GetDetail(supportId));

    public Task<IReadOnlyList<UmaRace>> GetRacesAsync() => Task.FromResult(races.GetAll());

    public Task<IReadOnlyList<UmaCareerEvent>> GetCareerEventsForCardAsync(int cardId)
    {
        // An unknown card ID yields an empty list rather than null, unlike GetCharacterCardAsync,
        // which passes a null detail through.
        var card = characterCards.GetById(cardId);
        // Events outside the Chain section match on the card's character, so every card of that
        // character shares them; Chain events match only the exact card ID.
        return card is null
            ? Task.FromResult<IReadOnlyList<UmaCareerEvent>>(Array.Empty<UmaCareerEvent>())
            : Task.FromResult<IReadOnlyList<UmaCareerEvent>>(careerEvents.GetAll()
                .Where(careerEvent => careerEvent.Section != CareerEventSection.Chain
                    ? careerEvent.CharId == card.CharId
                    : careerEvent.CardId == cardId)
                .ToList());
    }

    /// <summary>
    /// Events that carry a SupportId belong only to that support, while events without one are
    /// shared by every support of the same character. For example, an event with SupportId 30107
    /// appears only for support 30107, but an event with no SupportId and a CharId equal to the
    /// support's CharId appears for every support of that character.
    /// </summary>
    public Task<IReadOnlyList<UmaCareerEvent>> GetSupportEventsAsync(int supportId)
    {
        var support = supportCards.GetById(supportId);
        // An unknown support ID likewise yields an empty list.
        return support is null
            ? Task.FromResult<IReadOnlyList<UmaCareerEvent>>(Array.Empty<UmaCareerEvent>())
            : Task.FromResult<IReadOnlyList<UmaCareerEvent>>(supportEvents.GetAll()
                .Where(careerEvent => careerEvent.SupportId.HasValue
                    ? careerEvent.SupportId == supportId
                    : careerEvent.CharId == support.CharId)
                .ToList());
    }

    /// <summary>
    /// The three event lists come from separate registrations: career events from the unkeyed
    /// repository, and support and scenario events from the "support" and "scenario" keyed ones.
    /// Each is returned unfiltered.
    /// </summary>
    public Task<IReadOnlyList<UmaCareerEvent>> GetAllCareerEventsAsync() => Task.FromResult(careerEvents.GetAll());
    public Task<IReadOnlyList<UmaCareerEvent>> GetAllSupportEventsAsync() => Task.FromResult(supportEvents.GetAll());
    public Task<IReadOnlyList<UmaCareerEvent>> GetAllScenarioEventsAsync() => Task.FromResult(scenarioEvents.GetAll());
    public Task<IReadOnlyList<UmaScenario>> GetScenariosAsync() => Task.FromResult(scenarios.GetAll());
    public Task<IReadOnlyList<UmaSpark>> GetSparksAsync() => Task.FromResult(sparks.GetAll());

    public Task<UmaDatasetCounts> GetCountsAsync()
    {
        // Each card list is fetched once and used for both its total and its IsGlobal count. The
        // constructor takes the character card, support card and skill totals by position, in that
        // order.
        var cards = characterCards.GetAll();
        var allSupports = supportCards.GetAll();
        return Task.FromResult(new UmaDatasetCounts(cards.Count, allSupports.Count, skills.GetAll().Count)
        {
            GlobalCharacterCards = cards.Count(card => card.IsGlobal),
            GlobalSupportCards = allSupports.Count(card => card.IsGlobal)
        });
    }
}

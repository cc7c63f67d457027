/*
 * Serves support card data three ways: a summary list that is built on first use and then cached,
 * the full list read straight from the repository, and per-card details assembled from three
 * repositories. A detail request scans every character card and every support card for a matching
 * character ID.
 */
using System.Collections.Generic;
using System.Linq;
using TalriTec.Common.Models;
using TalriTec.Data.Repositories;
using TalriTec.Data.Support;

namespace TalriTec.Data.Services;

/// <summary>
/// Builds lightweight summaries and related-card details for support cards.
/// </summary>
public sealed class SupportService(
    IReadRepository<int, UmaSupportCard> supports,
    IReadRepository<int, UmaCharacterCard> cards,
    IReadRepository<int, UmaSkill> skills) : ISupportService
{
    // Built on first use.
    private readonly Lazy<IReadOnlyList<UmaSupportCardSummary>> summaries =
        new(() => supports.GetAll().Select(support => support.ToSummary()).ToList());

    public IReadOnlyList<UmaSupportCardSummary> GetSummaries() => summaries.Value;

    public IReadOnlyList<UmaSupportCard> GetAllFull() => supports.GetAll();

    public UmaSupportCardDetail? GetDetail(int supportId)
    {
        var card = supports.GetById(supportId);
        if (card is null)
        {
            // An unknown support ID yields null rather than an empty detail.
            return null;
        }

        var relatedCharacterCards = cards.GetAll()
            .Where(characterCard => characterCard.CharId == card.CharId)
            .Select(characterCard => characterCard.ToSummary())
            .ToList();

        // Matches on the same character but drops the requested card itself by SupportId.
        var otherSupportCards = supports.GetAll()
            .Where(support => support.CharId == card.CharId && support.SupportId != card.SupportId)
            .Select(support => support.ToSummary())
            .ToList();

        // Distinct keeps a skill that is both a hint and an event skill only once, hint skills
        // first. IDs missing from the skill repository are dropped silently.
        var relatedSkills = card.HintSkills.Concat(card.EventSkills).Distinct()
            .Select(skills.GetById)
            .Where(skill => skill is not null)
            .Select(skill => skill!.ToSummary())
            .ToList();

        return new UmaSupportCardDetail(card, relatedCharacterCards, otherSupportCards, relatedSkills);
    }
}

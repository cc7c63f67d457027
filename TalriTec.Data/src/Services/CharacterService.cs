/*
 * Builds card views from four read-only repositories. It offers two things: a summary list of
 * every character card, and a detail view for one card. The detail view gathers the card's
 * character, that character's other cards, the character's support cards and the card's resolved
 * skills, all shaped by the ToSummary projections. The summary list is built on its first request
 * and is not rebuilt afterwards.
 */
using TalriTec.Common.Models;
using TalriTec.Data.Repositories;
using TalriTec.Data.Support;

namespace TalriTec.Data.Services;

public sealed class CharacterService : ICharacterService
{
    private readonly IReadRepository<int, UmaCharacterCard> _cards;
    private readonly IReadRepository<int, UmaCharacter> _characters;
    private readonly IReadRepository<int, UmaSupportCard> _supports;
    private readonly IReadRepository<int, UmaSkill> _skills;
    private readonly Lazy<IReadOnlyList<UmaCharacterCardSummary>> _cardSummaries;

    public CharacterService(
        IReadRepository<int, UmaCharacterCard> cards,
        IReadRepository<int, UmaCharacter> characters,
        IReadRepository<int, UmaSupportCard> supports,
        IReadRepository<int, UmaSkill> skills)
    {
        _cards = cards;
        _characters = characters;
        _supports = supports;
        _skills = skills;
        // The factory runs once, on the first GetCardSummaries call, and the default Lazy mode
        // lets only one thread run it.
        _cardSummaries = new Lazy<IReadOnlyList<UmaCharacterCardSummary>>(() =>
            _cards.GetAll().Select(card => card.ToSummary()).ToList());
    }

    public IReadOnlyList<UmaCharacterCardSummary> GetCardSummaries() => _cardSummaries.Value;

    public UmaCharacterCardDetail? GetCardDetail(int cardId)
    {
        // An unknown id returns null before any other repository is read.
        var card = _cards.GetById(cardId);
        if (card is null)
        {
            return null;
        }

        // The character lookup is not null-checked; whatever it returns goes straight into the
        // detail.
        var character = _characters.GetById(card.CharId);
        // This reads every card on each call rather than using the cached summaries, and it leaves
        // out the requested card by matching CardId.
        var characterCards = _cards.GetAll()
            .Where(characterCard => characterCard.CharId == card.CharId && characterCard.CardId != card.CardId)
            .Select(characterCard => characterCard.ToSummary())
            .ToList();
        var supportCards = _supports.GetAll()
            .Where(support => support.CharId == card.CharId)
            .Select(support => support.ToSummary())
            .ToList();
        // Skill ids from the four lists are merged with duplicates removed in first-seen order.
        // Ids with no skill in the repository are dropped. For example, innate [1,2] and unique
        // [2,3], with 3 missing, give summaries for 1 and 2.
        var skills = card.InnateSkills
            .Concat(card.AwakeningSkills)
            .Concat(card.EventSkills)
            .Concat(card.UniqueSkills)
            .Distinct()
            .Select(_skills.GetById)
            .Where(skill => skill is not null)
            .Select(skill => skill!.ToSummary())
            .ToList();

        return new UmaCharacterCardDetail(card, character, characterCards, supportCards, skills);
    }
}

/*
 * Reads character cards: summaries of all of them, or one card's detail.
 */
using TalriTec.Common.Models;

namespace TalriTec.Data.Services;

public interface ICharacterService
{
    IReadOnlyList<UmaCharacterCardSummary> GetCardSummaries();
    UmaCharacterCardDetail GetCardDetail(int cardId);
}

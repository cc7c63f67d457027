/*
 * Reads support cards as summaries, as full records, or one card's detail by id.
 */
using TalriTec.Common.Models;

namespace TalriTec.Data.Services;

public interface ISupportService
{
    IReadOnlyList<UmaSupportCardSummary> GetSummaries();
    IReadOnlyList<UmaSupportCard> GetAllFull();
    UmaSupportCardDetail GetDetail(int supportId);
}

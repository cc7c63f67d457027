using TalriTec.Common.Models;

namespace TalriTec.Services.CareerEvents;

/// <summary>
/// A uma/support card event joined with its owner, so search results are
/// self-describing without requiring consumers to look up names themselves.
/// </summary>
public record EventSearchRow(UmaCareerEvent Event,
    EventOwnerKind OwnerKind,
    string OwnerName,
    string? OwnerTitle = null,
    int? OwnerId = null)
{
    public SupportCardType? OwnerType { get; init; }
}

using TalriTec.Common.Models;

namespace TalriTec.Services.CareerEvents;

/// <summary>A normalized stat used for event search/display normalization.</summary>
public sealed record EventStatDisplay(bool IsAllStats,
    EventEffectKind Kind,
    int Value,
    string? ValueText = null);

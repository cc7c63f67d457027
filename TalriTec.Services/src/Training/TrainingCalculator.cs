using TalriTec.Common.Models;

namespace TalriTec.Services.Training;

/// <summary>Shared pieces of the training calculator page.</summary>
public static class TrainingCalculator
{
    /// <summary>A facility's icon: the stat icon of the support type it trains (both enums list the stats in one order).</summary>
    public static string FacilityIcon(TrainingType facility) => UmaIcons.SupportType((SupportCardType)facility);
}

using TalriTec.Common.Models;

namespace TalriTec.Services.Training;

/// <summary>
/// The facility a support card is _specialized_ in. Speed, stamina, power, guts and wisdom cards each have their own
/// facility; other card types have no specialty.
/// </summary>
public static class TrainingSpecialty
{
    public static TrainingType? Facility(SupportCardType cardType) => cardType switch
    {
        SupportCardType.Speed => TrainingType.Speed,
        SupportCardType.Stamina => TrainingType.Stamina,
        SupportCardType.Power => TrainingType.Power,
        SupportCardType.Guts => TrainingType.Guts,
        SupportCardType.Wit => TrainingType.Wit,
        _ => null,
    };

    /// <summary>
    /// A type without a specialty yields null, which never equals a facility, so this is false for
    /// every facility.
    /// </summary>
    public static bool IsSpecialty(SupportCardType cardType, TrainingType facility) => Facility(cardType) == facility;
}

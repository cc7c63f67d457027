/*
 * Groups three integers into one record that is compared by value.
 */
namespace TalriTec.Services.CareerEvents;

/// <summary>
/// No checks are made, so zero or negative values are stored unchanged.
/// </summary>
public record CareerEventPayload(int Hints, int Branches, int BestStatTotal);

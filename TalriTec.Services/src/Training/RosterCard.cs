/*
 * Holds one support card's roster settings, with limit break defaulting to 4.
 */
using TalriTec.Common.Models;

namespace TalriTec.Services.Training;

public sealed class RosterCard
{
    public int LimitBreak { get; set; } = 4;
    public required UmaSupportCard Card { get; init; }
    public bool MaxBond { get; set; }
    public TrainingType? Placement { get; set; }
    public AoharuSpirit Spirit { get; set; }
}

/*
 * Pairs a required training facility with a spirit that defaults to Flame.
 */
namespace TalriTec.Services.Training;

public sealed class AoharuNpc
{
    public required TrainingType Facility { get; set; }

    public AoharuSpirit Spirit { get; set; } = AoharuSpirit.Flame;
}

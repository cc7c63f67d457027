/*
 * Computes a tile's percent training effect from its Mant items: the megaphone percent plus 50
 * when that facility's ankle weights are on.
 */
namespace TalriTec.Services.Training;

public static class MantItems
{
    public const int AnkleWeightPercent = 50;

    public static int MegaphonePercent(MantMegaphone megaphone) => megaphone switch
    {
        MantMegaphone.Coaching => 20,
        MantMegaphone.Motivating => 40,
        MantMegaphone.Empowering => 60,
        _ => 0
    };

    public static int TrainingEffect(MantTileState state, TrainingType facility)
    {
        var weights = AnkleWeightFor(facility);
        // The None check matters because HasFlag(None) is always true, and Wit maps to None.
        // Example: Empowering on Speed with Speed weights gives 60 + 50 = 110.
        var ankleActive = weights != MantAnkleWeights.None && state.AnkleWeights.HasFlag(weights);
        return MegaphonePercent(state.Megaphone) + (ankleActive ? AnkleWeightPercent : 0);
    }

    private static MantAnkleWeights AnkleWeightFor(TrainingType facility) => facility switch
    {
        TrainingType.Speed => MantAnkleWeights.Speed,
        TrainingType.Stamina => MantAnkleWeights.Stamina,
        TrainingType.Power => MantAnkleWeights.Power,
        TrainingType.Guts => MantAnkleWeights.Guts,
        _ => MantAnkleWeights.None
    };
}

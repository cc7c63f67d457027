/*
 * Turns one conditional unique effect into (effect type, amount) pairs for a context made of
 * facility level, number of other supports in the facility and full-bond state. Non-conditional
 * effects, unmatched type ids and cases whose guard fails all yield nothing. Each case checks that
 * Params is long enough before indexing it. Most cases report under the training-effect type.
 */
using TalriTec.Common.Models;

namespace TalriTec.Services.Training;

public static class ConditionalUniqueEffectResolver
{
    public readonly record struct Context(
        int FacilityLevel,
        int OtherSupportsInFacility,
        bool IsFullBond);

    private const int FriendshipBonusType = 1;
    private const int TrainingEffectType = 8;

    public static IEnumerable<(int TypeId, int Amount)> Resolve(
        UmaUniqueSupportEffect effect,
        Context context)
    {
        if (!effect.IsConditional)
            yield break;

        switch (effect.TypeId)
        {
            case 110 when effect.Params.Count > 0:
                // The amount scales with the company in the facility: Params[0] = 5 with 2 other
                // supports gives 10.
                yield return (TrainingEffectType, effect.Params[0] * context.OtherSupportsInFacility);
                break;

            case 111 when effect.Params.Count > 0:
                yield return (TrainingEffectType, effect.Params[0] * context.FacilityLevel);
                break;

            case 101 when context.IsFullBond:
                // Params is read as (type, amount) pairs, and a trailing odd element is ignored. A
                // pair whose type is not positive is skipped, so [3,10,0,5,7] yields only (3,10).
                for (var slot = 0; slot + 1 < effect.Params.Count; slot += 2)
                {
                    if (effect.Params[slot] > 0)
                        yield return (effect.Params[slot], effect.Params[slot + 1]);
                }
                break;

            case 102 when context.IsFullBond && effect.Params.Count > 0:
                yield return (TrainingEffectType, effect.Params[0]);
                break;

            case 106 when context.IsFullBond && effect.Params.Count > 1:
                // The amount is the effect's Value times Params[1]; Params[0] is not used here.
                yield return (FriendshipBonusType, effect.Value * effect.Params[1]);
                break;

            // These two cases ignore the context and emit Params[0] as soon as the effect is
            // conditional.
            case 104 when effect.Params.Count > 0:
                yield return (TrainingEffectType, effect.Params[0]);
                break;

            case 109 when effect.Params.Count > 0:
                yield return (TrainingEffectType, effect.Params[0]);
                break;
        }
    }
}

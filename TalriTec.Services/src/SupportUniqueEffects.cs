/*
 * Interprets one unique support effect in three ways. Describe renders it as an English sentence,
 * SpecFor pairs that sentence with the input control a user would adjust, and Contributions turns
 * the effect plus the chosen number into (id, amount) match conditions. All three branch first on
 * IsConditional and then on TypeId against the same constant set. Parameters are read by position
 * through Param, which yields 0 for any missing slot, so short parameter lists give zero amounts
 * rather than throwing. The slider and stepper ranges in SpecFor line up with the scales
 * Contributions divides by, such as 600 total bond and 120 max energy.
 */
using TalriTec.Common.Models;

namespace TalriTec.Services;

/// <summary>
/// Turns a card's <c>effects</c> gene list into phrases and into structured search conditions.
/// </summary>
public static class SupportUniqueEffects
{
    /// <summary>
    /// Effect type ids compared with TypeId in all three public methods; an id outside this set
    /// falls to each switch's default branch.
    /// </summary>
    private const int MotivationCorrection = 101;
    private const int TenacityMotion = 102;
    private const int TrainingDiv = 103;
    private const int FansCorrection = 104;
    private const int StartingStatsCorrection = 105;
    private const int PlasmaCorrection = 106;
    private const int HpCorrection = 107;
    private const int MaxHpCorrection = 108;
    private const int EffectUpTotalFriendshipCorrection = 109;
    private const int EffectUpPerTypeCorrection = 110;
    private const int EffectUpLvCorrection = 111;
    private const int FailRateDown = 112;
    private const int CommandBonus = 113;

    /// <summary>
    /// A single sentence explaining the effect.
    /// </summary>
    public static string Describe(UmaUniqueSupportEffect effect)
    {
        // A non-conditional effect is a flat bonus: Value 10 with Name X reads "Adds 10 to X."
        if (!effect.IsConditional)
        {
            return "Adds " + effect.Value + " to " + effect.Name + ".";
        }

        // Value 100 reads as "full" bond and any other value as a threshold, so 80 gives "80+".
        string bond = effect.Value == 100 ? "full" : effect.Value + "+";

        // Params and Value mean different things per type. For MotivationCorrection, params 0 and
        // 2 are effect ids passed to EffectName, with their amounts in params 1 and 3.
        // CommandBonus uses Value itself as the effect id. FansCorrection formats with N0, so a
        // param0 of 5 prints 50,000 with the current culture's separator.
        return effect.TypeId switch
        {
            // A second bonus (param2/param3) follows when param2 is set.
            MotivationCorrection => Param(effect, 2) > 0
                ? $"While bond is {bond}, gain +{Param(effect, 1)} {EffectName(Param(effect, 0))}" +
                    $" and +{Param(effect, 3)} {EffectName(Param(effect, 2))}."
                : $"While bond is {bond}, gain +{Param(effect, 1)} {EffectName(Param(effect, 0))}.",

            TenacityMotion =>
                $"When bond is {effect.Value}+ and placed in a facility that isn't its type, gain +{Param(effect, 0)} Increased Training.",

            TrainingDiv =>
                $"If your deck has {effect.Value}+ different support types, gain +{Param(effect, 0)} Increased Training.",

            FansCorrection =>
                $"+1 Increased Training per 10,000 fans, up to +{Param(effect, 0)} at {Param(effect, 0) * 10000:N0} fans.",

            StartingStatsCorrection =>
                "Gain initial stats of the card's type per support in your deck (Friend and Group give +2 to every stat).",

            PlasmaCorrection =>
                $"+{Param(effect, 1)} Friendship Bonus each friendship training with this card, up to {effect.Value} times (max +{Param(effect, 1) * effect.Value}).",

            HpCorrection =>
                "Friendship Bonus rises as your energy drops (estimated).",

            MaxHpCorrection =>
                "Training Effectiveness rises with your max energy (estimated).",

            EffectUpTotalFriendshipCorrection =>
                "Training Effectiveness rises with the total bond of all your supports (estimated).",

            EffectUpPerTypeCorrection =>
                $"+{Param(effect, 0)} Training Effectiveness per support card in the same facility.",

            EffectUpLvCorrection =>
                $"+{Param(effect, 0)} Training Effectiveness per level of the current facility.",

            FailRateDown =>
                $"{effect.Value}% chance to make a training's fail rate zero.",

            CommandBonus =>
                $"Each friendship training with this card grants +{Param(effect, 0)} {EffectName(effect.Value)}.",

            _ => "Special conditional effect.",
        };
    }

    /// <summary>
    /// The control that lets the user configure a conditional effect: its kind, range, step,
    /// default and unit.
    /// </summary>
    public static UniqueControlSpec SpecFor(UmaUniqueSupportEffect effect)
    {
        // Computed before the branch so every spec, including the None and Note ones, carries the
        // same sentence that Describe gives.
        string description = Describe(effect);
        if (!effect.IsConditional)
        {
            return new UniqueControlSpec(UniqueControlKind.None, 0, 0, 0, 0, "", description, false);
        }

        // The numbers after the kind read as minimum, maximum, step and default. For example, fans
        // with param0 of 5 run from 0 to 50,000 in steps of 10,000 and start at the maximum. The
        // trailing flag is true exactly for the Slider cases. Types without a case here, including
        // FailRateDown, CommandBonus and StartingStatsCorrection, get a Note with nothing to edit.
        return effect.TypeId switch
        {
            // Nothing to adjust.
            MotivationCorrection or TenacityMotion =>
                new UniqueControlSpec(UniqueControlKind.None, 0, 0, 0, 0, "", description, false),
            TrainingDiv => new UniqueControlSpec(UniqueControlKind.Stepper, 0, 6, 1, 6, "support types in deck", description, false),
            FansCorrection => new UniqueControlSpec(UniqueControlKind.Slider,
                0, Param(effect, 0) * 10000, 10000, Param(effect, 0) * 10000, "fans", description, true),
            PlasmaCorrection =>
                new UniqueControlSpec(UniqueControlKind.Stepper, 0, effect.Value, 1, effect.Value, "friendship trainings", description, false),
            HpCorrection => new UniqueControlSpec(UniqueControlKind.Slider, 0, 100, 5, 0, "energy", description, true),
            MaxHpCorrection => new UniqueControlSpec(UniqueControlKind.Slider, 0, 120, 5, 120, "max energy", description, true),
            EffectUpTotalFriendshipCorrection => new UniqueControlSpec(UniqueControlKind.Slider,
                0, 600, 30, 600, "total bond", description, true),
            EffectUpPerTypeCorrection => new UniqueControlSpec(UniqueControlKind.Stepper, 1, 5, 1, 5, "supports in facility", description, false),
            EffectUpLvCorrection => new UniqueControlSpec(UniqueControlKind.Stepper, 1, 5, 1, 5, "facility level", description, false),
            // Note only, nothing to edit.
            _ => new UniqueControlSpec(UniqueControlKind.Note, 0, 0, 0, 0, "", description, false),
        };
    }

    /// <summary>
    /// The structured match conditions a configured effect produces, for the search page.
    /// </summary>
    public static IReadOnlyList<UniqueContribution> Contributions(UmaUniqueSupportEffect effect, int configValue)
    {
        // A flat effect ignores configValue. A zero Value yields no condition; otherwise there is
        // a single condition keyed by the effect's own TypeId.
        if (!effect.IsConditional)
        {
            return effect.Value == 0
                ? Array.Empty<UniqueContribution>()
                : new[] { new UniqueContribution(effect.TypeId, effect.Value) };
        }

        switch (effect.TypeId)
        {
            // Gives one condition, or two when param2 holds a second effect id, matching the
            // two-bonus sentence in Describe; the bond threshold is not checked here.
            case MotivationCorrection:
                var bondBonus = new List<UniqueContribution>
                {
                    new(Param(effect, 0), Param(effect, 1)),
                };
                if (Param(effect, 2) > 0)
                {
                    bondBonus.Add(new UniqueContribution(Param(effect, 2), Param(effect, 3)));
                }
                return bondBonus;
            // Contributes param0 with a null id whatever configValue is.
            case TenacityMotion:
                return new[] { new UniqueContribution(null, Param(effect, 0)) };
            // A count below the required number of support types (Value) yields nothing, so with
            // Value 3, a configValue of 2 gives an empty list.
            case TrainingDiv:
                return configValue >= effect.Value
                    ? new[] { new UniqueContribution(null, Param(effect, 0)) }
                    : Array.Empty<UniqueContribution>();
            // Integer division floors the fan count: 37,000 fans gives 3, while 80,000 gives 8,
            // which is then clipped to a param0 of 5.
            case FansCorrection:
                // Capped by both the configured fans and the effect's own maximum.
                return new[] { new UniqueContribution(null,
                    Math.Min(configValue / 10000, Param(effect, 0))) };
            // param1 per friendship training, times the configured count
            case PlasmaCorrection:
                // With param1 of 2 and a configValue of 4, the amount is 8; SpecFor's stepper
                // offers counts up to Value.
                return new[] { new UniqueContribution(1, Param(effect, 1) * configValue) };
            // Full param2 at zero energy, nothing at full energy
            case HpCorrection:
            {
                const int HpScale = 100;
                // The integer product is formed first and then divided as a double: param2 of 20
                // at energy 33 gives 20×67/100 = 13.4, which rounds to 13. Math.Round defaults to
                // round-half-to-even, so exact halves go to the even neighbour.
                return new[] { new UniqueContribution(1,
                    (int)Math.Round(Param(effect, 2) * (HpScale - configValue) / (double)HpScale)) };
            }
            // Scales linearly from 0 to param2 at 120 max energy
            case MaxHpCorrection:
            {
                const int MaxHpCap = 120;
                // Param2 of 12 at max energy 100 gives 1200/120 = 10.
                return new[] { new UniqueContribution(8,
                    (int)Math.Round(Param(effect, 2) * configValue / (double)MaxHpCap)) };
            }
            // Linear: max = param0 at 600 total bond
            case EffectUpTotalFriendshipCorrection:
            {
                const int TotalFriendshipScale = 600;
                // Param0 of 15 at total bond 300 gives 4500/600 = 7.5, which rounds to 8 under
                // round-half-to-even.
                return new[] { new UniqueContribution(8,
                    (int)Math.Round(Param(effect, 0) * configValue / (double)TotalFriendshipScale)) };
            }
            // param0 per support in the same facility
            case EffectUpPerTypeCorrection:
                // Param0 of 3 with 4 supports in the facility gives 12; SpecFor's stepper offers 1
                // to 5.
                return new[] { new UniqueContribution(8, Param(effect, 0) * configValue) };
            // param0 per level of the current facility
            case EffectUpLvCorrection:
                return new[] { new UniqueContribution(8, Param(effect, 0) * configValue) };
            // FailRateDown, CommandBonus, StartingStatsCorrection and unknown ids produce no
            // conditions.
            default:
                return Array.Empty<UniqueContribution>();
        }
    }

    /// <summary>
    /// Positional parameter lookup. An index past the end of Params reads as 0, which also makes
    /// MotivationCorrection's second-bonus test false.
    /// </summary>
    private static int Param(UmaUniqueSupportEffect effect, int index) =>
        index < effect.Params.Count ? effect.Params[index] : 0;

    /// <summary>
    /// Resolves an effect type id to the display name used in Describe's sentences.
    /// </summary>
    private static string EffectName(int typeId) => SupportEffectNames.Get(typeId);
}

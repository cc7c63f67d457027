/*
 * Reduces a career event to a CareerEventPayload of three measures: a skill tally, the most
 * outcomes in any one choice, and the largest trainable-stat gain of any single outcome. The skill
 * tally and stat gain come from one list that flattens every choice's outcomes.
 */
using System.Linq;
using TalriTec.Common.Models;

namespace TalriTec.Services.CareerEvents;

public static class CareerEventPayloads
{
    /// <summary>
    /// A payload's measures over the whole event.
    /// </summary>
    public static CareerEventPayload For(UmaCareerEvent careerEvent)
    {
        var outcomes = careerEvent.Choices.SelectMany(choice => choice.Outcomes).ToList();
        // A SkillHint adds its Value while a SkillGain counts as 1, so a hint of 2 plus one gain
        // gives 3.
        var skillHints = outcomes
            .SelectMany(outcome => outcome.Effects)
            .Sum(effect => effect.Kind switch
            {
                EventEffectKind.SkillHint => effect.Value,
                EventEffectKind.SkillGain => 1,
                _ => 0
            });

        // An event with no choices still counts one branch.
        var branchCount = careerEvent.Choices.Count == 0 ? 1 : careerEvent.Choices.Max(choice => choice.Outcomes.Count);
        // An event with no outcomes has a stat peak of 0.
        var maxStats = outcomes.Count == 0 ? 0 : outcomes.Max(StatTotal);
        return new CareerEventPayload(skillHints, branchCount, maxStats);
    }

    private static readonly EventEffectKind[] TrainableStats =
    {
        EventEffectKind.Speed,
        EventEffectKind.Stamina,
        EventEffectKind.Power,
        EventEffectKind.Guts,
        EventEffectKind.Wit
    };

    /// <summary>
    /// Only positive values of the five stats count, so losses do not lower the total: +10 Speed,
    /// -5 Power and +5 Wit give 15.
    /// </summary>
    private static int StatTotal(UmaEventOutcome outcome) =>
        outcome.Effects
            .Where(effect => TrainableStats.Contains(effect.Kind) && effect.Value > 0)
            .Sum(effect => effect.Value);
}

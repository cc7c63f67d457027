using TalriTec.Common.Models;

namespace TalriTec.Services.Training;

public static class CompareUniqueEffects
{
    /// <summary>
    /// Contributions without their own effect type count as type 8.
    /// </summary>
    private const int TrainingEffectType = 8;

    /// <summary>Resolves a card's conditional uniques at its limit break: user config falls back to the optimum; locked tiers contribute nothing.</summary>
    public static IEnumerable<(int TypeId, int Amount)> Resolve(
        UmaSupportCard card,
        int limitBreak,
        IReadOnlyDictionary<int, int>? config)
    {
        for (var index = 0; index < card.UniqueEffects.Count; index++)
        {
            var effect = card.UniqueEffects[index];
            // Tiers locked at this limit break are skipped before the config is read.
            if (!effect.IsConditional || !SupportCardLevels.UniqueUnlocked(card.Rarity, limitBreak, effect.UnlockLevel))
                continue;
            var value = config is not null && config.TryGetValue(index, out var chosen)
                ? chosen
                : SupportUniqueEffects.SpecFor(effect).Optimal;
            foreach (var contribution in SupportUniqueEffects.Contributions(effect, value))
            {
                if (contribution.Amount != 0)
                    yield return (contribution.EffectTypeId ?? TrainingEffectType, contribution.Amount);
            }
        }
    }

    /// <summary>True when the card carries a unique whose value the user can set (stepper or slider).</summary>
    public static bool HasConfigurable(UmaSupportCard card)
        => card.UniqueEffects.Any(unique => unique.IsConditional
            && SupportUniqueEffects.SpecFor(unique).Kind is UniqueControlKind.Stepper or UniqueControlKind.Slider);
}

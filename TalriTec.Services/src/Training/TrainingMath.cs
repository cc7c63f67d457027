using System;

namespace TalriTec.Services.Training;

/// <summary>Pure arithmetic of the training formula. Every value that varies
/// between reports — mood, mood effect, training effect — is passed in
/// explicitly, so this carries no game data and nothing to invalidate.</summary>
public static class TrainingMath
{
    /// <summary>The mood term of the formula: 1 + mood × 10% × (1 + mood effect).</summary>
    public static double MoodMultiplier(int moodLevel, double moodEffectPercent) =>
        1d + moodLevel * 0.1 * (1d + moodEffectPercent / 100d);

    public const double SingleSupportCountMultiplier = 1.05;

    /// <summary>Stat gain: floor[(base + stat bonus) × mood multiplier
    /// × friendship (when rainbow) × (1 + training effect) × 1.05 × (1 + growth)],
    /// and zero whenever the base gain is not positive.</summary>
    public static int StatGain(
        double baseGain, double statBonus, double growthPercent, double friendshipFactor,
        double moodEffectPercent, double trainingEffectPercent, int moodLevel, bool rainbow)
    {
        if (baseGain <= 0d) return 0;
        return (int)Math.Floor(
            (baseGain + statBonus)
            * MoodMultiplier(moodLevel, moodEffectPercent)
            * (rainbow ? friendshipFactor : 1d)
            * (1d + trainingEffectPercent / 100d)
            * SingleSupportCountMultiplier
            * (1d + growthPercent / 100d));
    }

    /// <summary>Skill-point gain: floor[(base + bonus) × mood multiplier
    /// × friendship (when rainbow) × (1 + training effect) × 1.05], no growth term.</summary>
    public static int SkillPointGain(
        double baseGain, double skillPointBonus, double friendshipFactor,
        double moodEffectPercent, double trainingEffectPercent, int moodLevel, bool rainbow)
    {
        if (baseGain <= 0d) return 0;
        return (int)Math.Floor(
            (baseGain + skillPointBonus)
            * MoodMultiplier(moodLevel, moodEffectPercent)
            * (rainbow ? friendshipFactor : 1d)
            * (1d + trainingEffectPercent / 100d)
            * SingleSupportCountMultiplier);
    }
}

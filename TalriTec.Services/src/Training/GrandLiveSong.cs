namespace TalriTec.Services.Training;

public record GrandLiveSong(
    int Id,
    int LiveId,
    string Name,
    string MasteryBonus,
    GrandLiveConcertBonus ConcertBonus,
    TrainingGains TrainingGain,
    int FriendshipEffectPercent)
{
    /// <summary>
    /// Record equality compares every field of TrainingGain against GrandLiveSongs.NoGain, so any
    /// differing stat counts, as does a positive friendship percent.
    /// </summary>
    public bool AffectsTraining => TrainingGain != GrandLiveSongs.NoGain || FriendshipEffectPercent > 0;

    /// <summary>
    /// Ordinal match on the 9-character "Training " prefix, e.g. "Training X" becomes "X"; other
    /// text passes through unchanged.
    /// </summary>
    public string MasteryShort => MasteryBonus.StartsWith("Training ", StringComparison.Ordinal)
        ? MasteryBonus[9..]
        : MasteryBonus;

    /// <summary>
    /// Reports only the first positive stat in Speed, Stamina, Power, Guts, Wit order; null when
    /// none is positive.
    /// </summary>
    public TrainingType? GainStat =>
        TrainingGain.Speed > 0 ? TrainingType.Speed :
        TrainingGain.Stamina > 0 ? TrainingType.Stamina :
        TrainingGain.Power > 0 ? TrainingType.Power :
        TrainingGain.Guts > 0 ? TrainingType.Guts :
        TrainingGain.Wit > 0 ? TrainingType.Wit :
        null;
}

public record GrandLiveConcertBonus(string Text, string Short);

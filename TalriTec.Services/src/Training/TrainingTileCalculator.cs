namespace TalriTec.Services.Training;

/// <summary>
/// The per-tile training simulation: the facility's base gains raised by the supports standing on
/// it (through <see cref="TrainingMath"/>), plus the scenario's own bonus gains.
/// </summary>
public static class TrainingTileCalculator
{
    private const int FriendshipType = 1;
    private const int MoodEffectType = 2;
    /// <summary>Speed Bonus; the other stat bonuses follow in TrainingType order (3..7).</summary>
    private const int SpeedBonusType = 3;
    private const int TrainingEffectType = 8;
    private const int SkillPointBonusType = 30;

    public static TrainingBreakdown ComputeBreakdown(
        TrainingScenario scenario, TrainingType facility, int level, int moodLevel, GrowthRates growth,
        IReadOnlyList<TileSupport> supports, IReadOnlyList<TrainingNpc>? npcs,
        AoharuTileState aoharu, MantTileState mant, GrandLiveTileState grandLive)
    {
        var facilityBase = TrainingFacilities.Get(scenario, facility);
        var effects = supports.Select(support => EffectsOf(support, level, supports.Count - 1)).ToList();
        double Sum(int typeId) => effects.Sum(values => values.GetValueOrDefault(typeId));

        double trainingEffect = Sum(TrainingEffectType) + (npcs?.Sum(npc => npc.TrainingEffectBonus) ?? 0)
            + MantItems.TrainingEffect(mant, facility);
        double moodEffect = Sum(MoodEffectType);
        // Every rainbow card multiplies in its own friendship bonus, raised by the live's friendship effect.
        var rainbow = supports.Any(support => support.Rainbow);
        double friendship = supports.Zip(effects)
            .Where(pair => pair.First.Rainbow)
            .Aggregate(1d, (factor, pair) =>
                factor * (1d + (pair.Second.GetValueOrDefault(FriendshipType) + grandLive.FriendshipEffectPercent) / 100d));

        int Gain(TrainingType stat) => TrainingMath.StatGain(
            facilityBase.Stat(stat).At(level), Sum(SpeedBonusType + (int)stat) + grandLive.TrainingGain.For(stat),
            growth.For(stat), friendship, moodEffect, trainingEffect, moodLevel, rainbow);

        var training = new TrainingGains(
            Gain(TrainingType.Speed), Gain(TrainingType.Stamina), Gain(TrainingType.Power),
            Gain(TrainingType.Guts), Gain(TrainingType.Wit),
            TrainingMath.SkillPointGain(
                facilityBase.SkillPoints.At(level), Sum(SkillPointBonusType) + grandLive.TrainingGain.SkillPoints,
                friendship, moodEffect, trainingEffect, moodLevel, rainbow));
        var bonus = AoharuBonuses.FlameBonus(facility, aoharu.Flames)
            + AoharuBonuses.LinkedParticipantBonus(aoharu.LinkedParticipants)
            + AoharuBonuses.ExplosionBonus(facility, aoharu.NormalBursts, aoharu.ExtremeBursts);
        return new TrainingBreakdown(training, bonus);
    }

    /// <summary>
    /// One card's effect values by type id at its limit break: its effects, its unlocked unique
    /// bonuses, and its conditional uniques resolved for this tile.
    /// </summary>
    private static Dictionary<int, int> EffectsOf(TileSupport support, int level, int others)
    {
        var values = new Dictionary<int, int>();
        void Add(int typeId, int value) => values[typeId] = values.GetValueOrDefault(typeId) + value;

        foreach (var effect in support.Card.Effects)
            Add(effect.TypeId, effect.ValueAt(support.LimitBreak));
        var context = new ConditionalUniqueEffectResolver.Context(level, others, support.Rainbow);
        foreach (var unique in support.Card.UniqueEffects.Where(unique =>
                     SupportCardLevels.UniqueUnlocked(support.Card.Rarity, support.LimitBreak, unique.UnlockLevel)))
        {
            if (!unique.IsConditional)
                Add(unique.TypeId, unique.Value);
            foreach (var (typeId, amount) in ConditionalUniqueEffectResolver.Resolve(unique, context))
                Add(typeId, amount);
        }
        return values;
    }
}

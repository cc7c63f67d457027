/*
 * Computes bonus TrainingGains for a facility from flame counts, linked participants, and normal
 * and extreme burst counts. Flame and burst bonuses come from per-facility tables. Speed, Stamina
 * and Power share one flame progression: PrimarySecondary writes a main stat and a side stat
 * through WithStat, while Guts and Wit have their own rows. Burst bonuses multiply each table row
 * by its count, add the two, and cap every field. Facilities outside the five handled types get
 * all-zero flame and burst gains.
 */
namespace TalriTec.Services.Training;

public static class AoharuBonuses
{
    /// <summary>
    /// Upper limit for each field of a burst total, applied after the normal and extreme
    /// contributions are summed.
    /// </summary>
    private const int BurstStatCap = 50;
    private static readonly TrainingGains ZeroGains = new(0, 0, 0, 0, 0, 0);

    public static TrainingGains FlameBonus(TrainingType facility, int flames)
    {
        // Counts above 5 use the 5-flame row and negative counts become 0; fewer than 2 flames
        // give no bonus.
        var clampedFlames = Math.Clamp(flames, 0, 5);
        return clampedFlames < 2 ? ZeroGains : FlameTable(facility, clampedFlames);
    }

    public static TrainingGains LinkedParticipantBonus(int linkedParticipants)
    {
        // Negative counts become 0; each participant adds one to every stat but nothing to skill
        // points.
        var gain = Math.Max(0, linkedParticipants);
        return new TrainingGains(gain, gain, gain, gain, gain, 0);
    }

    public static TrainingGains ExplosionBonus(TrainingType facility, int normalBursts, int extremeBursts)
    {
        var normalCount = Math.Max(0, normalBursts);
        var extremeCount = Math.Max(0, extremeBursts);
        // This check runs after clamping, so negative counts on their own also return zero gains.
        if (normalCount + extremeCount == 0)
        {
            return ZeroGains;
        }

        var (normal, extreme) = ExplosionTable(facility);
        // Example: Speed with 2 normal and 1 extreme burst gives speed 15*2+20=50 (at the cap),
        // power 7*2+10=24 and skill points 5*2+15=25; with 3 extreme bursts, speed 60 is cut to
        // 50.
        return new TrainingGains(
            CapBurst((normal.Speed * normalCount) + (extreme.Speed * extremeCount)),
            CapBurst((normal.Stamina * normalCount) + (extreme.Stamina * extremeCount)),
            CapBurst((normal.Power * normalCount) + (extreme.Power * extremeCount)),
            CapBurst((normal.Guts * normalCount) + (extreme.Guts * extremeCount)),
            CapBurst((normal.Wit * normalCount) + (extreme.Wit * extremeCount)),
            CapBurst((normal.SkillPoints * normalCount) + (extreme.SkillPoints * extremeCount)));
    }

    /// <summary>
    /// Only bounds the value from above.
    /// </summary>
    private static int CapBurst(int value) => Math.Min(value, BurstStatCap);

    /// <summary>
    /// Only called with flames from 2 to 5, so each default arm is the 5-flame row.
    /// </summary>
    private static TrainingGains FlameTable(TrainingType facility, int flames)
    {
        return facility switch
        {
            TrainingType.Speed => PrimarySecondary(TrainingType.Speed, TrainingType.Power, flames),
            TrainingType.Stamina => PrimarySecondary(TrainingType.Stamina, TrainingType.Guts, flames),
            TrainingType.Power => PrimarySecondary(TrainingType.Power, TrainingType.Stamina, flames),
            TrainingType.Guts => flames switch
            {
                2 => Gains(guts: 2, skillPoints: 1),
                3 => Gains(speed: 1, power: 1, guts: 4, skillPoints: 3),
                4 => Gains(speed: 2, power: 2, guts: 6, skillPoints: 5),
                _ => Gains(speed: 2, power: 2, guts: 8, skillPoints: 7)
            },
            TrainingType.Wit => flames switch
            {
                2 => Gains(wit: 1),
                3 => Gains(wit: 2, skillPoints: 2),
                4 => Gains(speed: 1, wit: 4, skillPoints: 4),
                _ => Gains(speed: 2, wit: 6, skillPoints: 6)
            },
            _ => ZeroGains
        };
    }

    private static TrainingGains PrimarySecondary(TrainingType primary, TrainingType secondary, int flames)
    {
        var (primaryGain, secondaryGain, skillPoints) = flames switch
        {
            2 => (2, 0, 1),
            3 => (4, 1, 3),
            4 => (6, 3, 5),
            _ => (8, 4, 7)
        };

        // Example: Speed and Power at 3 flames give speed 4, power 1, skill points 3, and 0 for
        // the other stats.
        return WithStat(WithStat(new TrainingGains(0, 0, 0, 0, 0, skillPoints), primary, primaryGain), secondary, secondaryGain);
    }

    private static (TrainingGains Normal, TrainingGains Extreme) ExplosionTable(TrainingType facility)
    {
        return facility switch
        {
            TrainingType.Speed => (Gains(speed: 15, power: 7, skillPoints: 5), Gains(speed: 20, power: 10, skillPoints: 15)),
            TrainingType.Stamina => (Gains(stamina: 15, guts: 7, skillPoints: 5), Gains(stamina: 20, guts: 10, skillPoints: 15)),
            TrainingType.Power => (Gains(stamina: 7, power: 15, skillPoints: 5), Gains(stamina: 10, power: 20, skillPoints: 15)),
            TrainingType.Guts => (Gains(speed: 3, power: 3, guts: 15, skillPoints: 5), Gains(speed: 5, power: 5, guts: 20, skillPoints: 15)),
            TrainingType.Wit => (Gains(speed: 2, wit: 15, skillPoints: 5), Gains(speed: 5, wit: 15, skillPoints: 15)),
            _ => (ZeroGains, ZeroGains)
        };
    }

    private static TrainingGains Gains(int speed = 0, int stamina = 0, int power = 0, int guts = 0, int wit = 0, int skillPoints = 0) =>
        new(speed, stamina, power, guts, wit, skillPoints);

    /// <summary>
    /// Types that have no matching stat field return the gains unchanged.
    /// </summary>
    private static TrainingGains WithStat(TrainingGains gains, TrainingType stat, int value) => stat switch
    {
        TrainingType.Speed => gains with { Speed = value },
        TrainingType.Stamina => gains with { Stamina = value },
        TrainingType.Power => gains with { Power = value },
        TrainingType.Guts => gains with { Guts = value },
        TrainingType.Wit => gains with { Wit = value },
        _ => gains
    };
}

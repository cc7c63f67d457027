/*
 * Maps each pairing of training scenario and facility to the base gains that facility gives at
 * levels 1 to 5, for every stat target and for skill points. Get is the only way in. It looks the
 * pair up in a fixed dictionary built once when the class is first used, and falls back to an
 * all-zero FacilityBase for any pair not listed. Callers then read one target through
 * FacilityBase.Stat or a property, and pick a level with GainRange.At, which clamps the level into
 * 1–5. A zero base gain makes TrainingMath's StatGain and SkillPointGain return 0, so an unknown
 * pair or an omitted stat yields no gain rather than an error.
 */
using System.Collections.Generic;

namespace TalriTec.Services.Training;

/// <summary>
/// Holds no mutable state of its own. The table is filled once by the static initializer and only
/// read afterwards. Every stored FacilityBase is a positional record whose properties are
/// init-only, so callers handed the same stored instance cannot change it. Only the fallback for an
/// unknown pair builds a fresh object on each call.
/// </summary>
public static class TrainingFacilities
{
    /// <summary>
    /// Keyed by (scenario, facility), giving 25 rows for five scenarios times five facilities.
    /// Arguments written as default leave that GainRange at all zeros. For example, Ura Speed at
    /// level 3 reads Speed 13, Power 6, SkillPoints 4, and 0 for Stamina, Guts and Wit. Each row's
    /// SkillPoints range is the same at every level. The initializer uses indexer assignment, so a
    /// repeated key would replace the earlier row rather than throw. Rows are separate objects even
    /// where their values match: Mant and UnityCupChart differ only in the Guts facility's Speed at
    /// level 4, 3 versus 4.
    /// </summary>
    private static readonly Dictionary<(TrainingScenario Scenario, TrainingType Facility), FacilityBase> Table = new()
    {
        [(TrainingScenario.Ura, TrainingType.Speed)]  = new FacilityBase(Speed: new GainRange(11, 12, 13, 14, 15), Stamina: default, Power: new GainRange(6, 6, 6, 7, 8), Guts: default, Wit: default, SkillPoints: new GainRange(4, 4, 4, 4, 4)),
        [(TrainingScenario.Ura, TrainingType.Stamina)] = new FacilityBase(Speed: default, Stamina: new GainRange(10, 11, 12, 13, 14), Power: default, Guts: new GainRange(6, 6, 6, 7, 8), Wit: default, SkillPoints: new GainRange(4, 4, 4, 4, 4)),
        [(TrainingScenario.Ura, TrainingType.Power)]   = new FacilityBase(Speed: default, Stamina: new GainRange(6, 6, 6, 7, 8), Power: new GainRange(9, 10, 11, 12, 13), Guts: default, Wit: default, SkillPoints: new GainRange(4, 4, 4, 4, 4)),
        [(TrainingScenario.Ura, TrainingType.Guts)]    = new FacilityBase(Speed: new GainRange(5, 5, 5, 5, 6), Stamina: default, Power: new GainRange(5, 5, 5, 5, 5), Guts: new GainRange(8, 10, 11, 12, 13), Wit: default, SkillPoints: new GainRange(4, 4, 4, 4, 4)),
        [(TrainingScenario.Ura, TrainingType.Wit)]     = new FacilityBase(Speed: new GainRange(2, 2, 2, 3, 4), Stamina: default, Power: default, Guts: default, Wit: new GainRange(10, 11, 12, 13, 14), SkillPoints: new GainRange(5, 5, 5, 5, 5)),
        [(TrainingScenario.Aoharu, TrainingType.Speed)]  = new FacilityBase(Speed: new GainRange(8, 9, 10, 11, 12), Stamina: default, Power: new GainRange(4, 4, 4, 5, 6), Guts: default, Wit: default, SkillPoints: new GainRange(4, 4, 4, 4, 4)),
        [(TrainingScenario.Aoharu, TrainingType.Stamina)] = new FacilityBase(Speed: default, Stamina: new GainRange(8, 9, 10, 11, 12), Power: default, Guts: new GainRange(6, 6, 6, 7, 8), Wit: default, SkillPoints: new GainRange(4, 4, 4, 4, 4)),
        [(TrainingScenario.Aoharu, TrainingType.Power)]   = new FacilityBase(Speed: default, Stamina: new GainRange(4, 4, 4, 5, 6), Power: new GainRange(9, 10, 11, 12, 13), Guts: default, Wit: default, SkillPoints: new GainRange(4, 4, 4, 4, 4)),
        [(TrainingScenario.Aoharu, TrainingType.Guts)]    = new FacilityBase(Speed: new GainRange(3, 3, 3, 3, 4), Stamina: default, Power: new GainRange(3, 3, 3, 3, 4), Guts: new GainRange(6, 7, 8, 9, 10), Wit: default, SkillPoints: new GainRange(4, 4, 4, 4, 4)),
        [(TrainingScenario.Aoharu, TrainingType.Wit)]     = new FacilityBase(Speed: new GainRange(2, 2, 2, 3, 4), Stamina: default, Power: default, Guts: default, Wit: new GainRange(6, 7, 8, 9, 10), SkillPoints: new GainRange(5, 5, 5, 5, 5)),
        [(TrainingScenario.Mant, TrainingType.Speed)]  = new FacilityBase(Speed: new GainRange(8, 9, 10, 11, 12), Stamina: default, Power: new GainRange(4, 4, 4, 5, 6), Guts: default, Wit: default, SkillPoints: new GainRange(2, 2, 2, 2, 2)),
        [(TrainingScenario.Mant, TrainingType.Stamina)] = new FacilityBase(Speed: default, Stamina: new GainRange(7, 8, 9, 10, 11), Power: default, Guts: new GainRange(3, 3, 3, 4, 5), Wit: default, SkillPoints: new GainRange(2, 2, 2, 2, 2)),
        [(TrainingScenario.Mant, TrainingType.Power)]   = new FacilityBase(Speed: default, Stamina: new GainRange(4, 4, 4, 5, 6), Power: new GainRange(6, 7, 8, 9, 10), Guts: default, Wit: default, SkillPoints: new GainRange(2, 2, 2, 2, 2)),
        [(TrainingScenario.Mant, TrainingType.Guts)]    = new FacilityBase(Speed: new GainRange(3, 3, 3, 3, 4), Stamina: default, Power: new GainRange(3, 3, 3, 3, 4), Guts: new GainRange(6, 7, 8, 9, 10), Wit: default, SkillPoints: new GainRange(2, 2, 2, 2, 2)),
        [(TrainingScenario.Mant, TrainingType.Wit)]     = new FacilityBase(Speed: new GainRange(2, 2, 2, 3, 4), Stamina: default, Power: default, Guts: default, Wit: new GainRange(6, 7, 8, 9, 10), SkillPoints: new GainRange(3, 3, 3, 3, 3)),
        [(TrainingScenario.GrandLive, TrainingType.Speed)]  = new FacilityBase(Speed: new GainRange(8, 9, 10, 11, 12), Stamina: default, Power: new GainRange(4, 4, 4, 5, 6), Guts: default, Wit: default, SkillPoints: new GainRange(4, 4, 4, 4, 4)),
        [(TrainingScenario.GrandLive, TrainingType.Stamina)] = new FacilityBase(Speed: default, Stamina: new GainRange(8, 9, 10, 11, 12), Power: default, Guts: new GainRange(6, 6, 6, 7, 8), Wit: default, SkillPoints: new GainRange(4, 4, 4, 4, 4)),
        [(TrainingScenario.GrandLive, TrainingType.Power)]   = new FacilityBase(Speed: default, Stamina: new GainRange(4, 4, 4, 5, 6), Power: new GainRange(9, 10, 11, 12, 13), Guts: default, Wit: default, SkillPoints: new GainRange(4, 4, 4, 4, 4)),
        [(TrainingScenario.GrandLive, TrainingType.Guts)]    = new FacilityBase(Speed: new GainRange(2, 2, 2, 2, 3), Stamina: default, Power: new GainRange(2, 2, 2, 2, 3), Guts: new GainRange(7, 8, 9, 10, 11), Wit: default, SkillPoints: new GainRange(4, 4, 4, 4, 4)),
        [(TrainingScenario.GrandLive, TrainingType.Wit)]     = new FacilityBase(Speed: new GainRange(2, 2, 2, 3, 4), Stamina: default, Power: default, Guts: default, Wit: new GainRange(6, 7, 8, 9, 10), SkillPoints: new GainRange(5, 5, 5, 5, 5)),
        [(TrainingScenario.UnityCupChart, TrainingType.Speed)]  = new FacilityBase(Speed: new GainRange(8, 9, 10, 11, 12), Stamina: default, Power: new GainRange(4, 4, 4, 5, 6), Guts: default, Wit: default, SkillPoints: new GainRange(2, 2, 2, 2, 2)),
        [(TrainingScenario.UnityCupChart, TrainingType.Stamina)] = new FacilityBase(Speed: default, Stamina: new GainRange(7, 8, 9, 10, 11), Power: default, Guts: new GainRange(3, 3, 3, 4, 5), Wit: default, SkillPoints: new GainRange(2, 2, 2, 2, 2)),
        [(TrainingScenario.UnityCupChart, TrainingType.Power)]   = new FacilityBase(Speed: default, Stamina: new GainRange(4, 4, 4, 5, 6), Power: new GainRange(6, 7, 8, 9, 10), Guts: default, Wit: default, SkillPoints: new GainRange(2, 2, 2, 2, 2)),
        [(TrainingScenario.UnityCupChart, TrainingType.Guts)]    = new FacilityBase(Speed: new GainRange(3, 3, 3, 4, 4), Stamina: default, Power: new GainRange(3, 3, 3, 3, 4), Guts: new GainRange(6, 7, 8, 9, 10), Wit: default, SkillPoints: new GainRange(2, 2, 2, 2, 2)),
        [(TrainingScenario.UnityCupChart, TrainingType.Wit)]     = new FacilityBase(Speed: new GainRange(2, 2, 2, 3, 4), Stamina: default, Power: default, Guts: default, Wit: new GainRange(6, 7, 8, 9, 10), SkillPoints: new GainRange(3, 3, 3, 3, 3)),
    };

    /// <summary>Table lookup; returns zeros for unknown combinations.</summary>
    public static FacilityBase Get(TrainingScenario scenario, TrainingType facility) =>
        Table.TryGetValue((scenario, facility), out FacilityBase value) ? value : new FacilityBase(default, default, default, default, default, default);
}

/*
 * Works out which Trackblazer epithets a set of chosen races earns, and how far each counted
 * condition has progressed. Evaluate activates epithets in repeated passes until nothing changes,
 * so one epithet can unlock another. Each check runs through EvaluateSingle, which checks epithet
 * prerequisites first and then either the counted condition from GetProgress or the explicit race
 * lists. TotalStatPoints then adds up the stat rewards of the active results.
 */
using TalriTec.Common.Models;

namespace TalriTec.Services.Planner;

public static class TrackblazerEpithetEvaluator
{
    public record EpithetResult(TrackblazerEpithet Epithet, bool Active, int ProgressCurrent, int ProgressRequired);

    /// <summary>
    /// Only active stat_boost rewards count, each as Amount times StatCount. A missing Amount adds
    /// 0 and a missing StatCount counts as 1, so Amount 5 with StatCount 3 adds 15, and Amount 10
    /// with no StatCount adds 10.
    /// </summary>
    public static int TotalStatPoints(IReadOnlyList<EpithetResult> results)
    {
        return results
            .Where(result => result.Active && result.Epithet.Reward.Type == "stat_boost")
            .Sum(result => (result.Epithet.Reward.Amount ?? 0) * (result.Epithet.Reward.StatCount ?? 1));
    }

    public static IReadOnlyList<EpithetResult> Evaluate(
        IReadOnlyList<TrackblazerEpithet> epithets,
        HashSet<(long raceId, int turn)> selected,
        IReadOnlyList<UmaRace> allRaces)
    {
        // ToDictionary throws if two races share an Id.
        var raceById = allRaces.ToDictionary(race => race.Id);
        var activeEpithets = new HashSet<string>();
        bool newlyActive;

        // A pass that activates nothing ends the loop, so an epithet listed before its
        // prerequisite still activates on a later pass. Each repeat needs at least one new name,
        // so the loop makes at most one pass more than there are epithets.
        do
        {
            newlyActive = false;
            foreach (var epithet in epithets)
            {
                // Activation is keyed by Name, so epithets with the same name share one state.
                if (activeEpithets.Contains(epithet.Name)) continue;
                if (EvaluateSingle(epithet, selected, raceById, activeEpithets))
                {
                    activeEpithets.Add(epithet.Name);
                    newlyActive = true;
                }
            }
        } while (newlyActive);

        // Progress is recomputed for every epithet, active or not; epithets without a
        // ConditionType report 0 of 0.
        return epithets.Select(epithet =>
        {
            var (current, required) = GetProgress(epithet, selected, raceById);
            return new EpithetResult(
                epithet,
                activeEpithets.Contains(epithet.Name),
                current,
                required);
        }).ToList();
    }

    private static bool EvaluateSingle(
        TrackblazerEpithet epithet,
        HashSet<(long raceId, int turn)> selected,
        Dictionary<long, UmaRace> raceById,
        HashSet<string> activeEpithets)
    {
        // A null prerequisite list passes, and an empty RequiredEpithetsOneOf is treated as no
        // requirement.
        if (epithet.RequiredEpithets?.Any(name => !activeEpithets.Contains(name)) == true) return false;
        if (epithet.RequiredEpithetsOneOf?.Count > 0 && !epithet.RequiredEpithetsOneOf.Any(activeEpithets.Contains)) return false;

        // A counted condition replaces the race lists, which are not checked for such epithets.
        if (epithet.ConditionType != null)
        {
            var (current, required) = GetProgress(epithet, selected, raceById);
            return current >= required;
        }

        if (epithet.RequiredRaces?.Any(raceRef => !IsRaceSelected(raceRef, selected)) == true) return false;
        if (epithet.RequiredRacesOneOf?.Count > 0 && !epithet.RequiredRacesOneOf.Any(raceRef => IsRaceSelected(raceRef, selected))) return false;
        // Needs at least Count of the listed races, for example 2 of 4.
        if (epithet.RequiredRacesAnyN != null && epithet.RequiredRacesAnyN.Races.Count(raceRef => IsRaceSelected(raceRef, selected)) < epithet.RequiredRacesAnyN.Count) return false;
        return true;
    }

    private static (int current, int required) GetProgress(
        TrackblazerEpithet epithet,
        HashSet<(long raceId, int turn)> selected,
        Dictionary<long, UmaRace> raceById)
    {
        if (epithet.ConditionType == null) return (0, 0);

        var required = epithet.ConditionCount ?? 0;
        // Here the required figure is the number of listed distances, and ConditionCount is
        // ignored. A distance counts once however many matching races were chosen.
        if (epithet.ConditionType == "win_each_distance")
        {
            var distances = epithet.ConditionDistances ?? [];
            var completed = distances.Count(distance => selected.Any(key =>
            {
                if (!raceById.TryGetValue(key.raceId, out var race)) return false;
                return race.Ground == epithet.ConditionCategory && GetDistanceCategory(race.Distance) == distance;
            }));
            return (completed, distances.Count);
        }

        // Counts (race, turn) entries, so the same race chosen on two turns counts twice. Ids
        // missing from allRaces and unknown condition types count nothing.
        var count = selected.Count(key =>
        {
            if (!raceById.TryGetValue(key.raceId, out var race)) return false;
            return epithet.ConditionType switch
            {
                "win_count" => MatchesWinCount(epithet.ConditionCategory, race),
                "win_count_at_venue" => MatchesVenue(epithet.ConditionCategory, race),
                "win_count_name_contains" => MatchesNameContains(epithet.ConditionCategory, race),
                _ => false,
            };
        });

        return (count, required);
    }

    private static bool IsRaceSelected(TrackblazerRaceRef raceRef, HashSet<(long raceId, int turn)> selected)
    {
        if (raceRef.Year == null)
            return selected.Any(key => key.raceId == raceRef.Id);

        // An unrecognised year maps to 0, and no turn from 1 upward gives year 0, so such a
        // reference never matches.
        var targetYear = raceRef.Year switch { "y1" => 1, "y2" => 2, "y3" => 3, _ => 0 };
        return selected.Any(key => key.raceId == raceRef.Id && GetYear(key.turn) == targetYear);
    }

    private static bool MatchesWinCount(string? category, UmaRace race) => category switch
    {
        "G1 Dirt" => race.GradeLabel == "G1" && race.Ground == "Dirt",
        "Dirt" => race.Ground == "Dirt",
        "Standard Distance" => race.Distance % 400 == 0,
        "Non-Standard Distance" => race.Distance % 400 != 0,
        "OP or higher" => race.GradeLabel is "G1" or "G2" or "G3" or "Open",
        _ => false,
    };

    private static bool MatchesVenue(string? category, UmaRace race)
    {
        var isGraded = race.GradeLabel is "G1" or "G2" or "G3";
        return category switch
        {
            "Graded at Tokyo, Nakayama, or Oi" => isGraded && race.TrackNameShort is "Tokyo" or "Nakayama" or "Oi",
            "Graded at Chukyo, Hanshin, or Kyoto" => isGraded && race.TrackNameShort is "Chukyo" or "Hanshin" or "Kyoto",
            "Any at Fukushima or Niigata" => race.TrackNameShort is "Fukushima" or "Niigata",
            "Graded at Sapporo or Hakodate" => isGraded && race.TrackNameShort is "Sapporo" or "Hakodate",
            "Graded at Kokura" => isGraded && race.TrackNameShort == "Kokura",
            _ => false,
        };
    }

    private static bool MatchesNameContains(string? category, UmaRace race) => category switch
    {
        "Junior Stakes" => race.Name?.Contains("Junior Stakes") == true,
        "Country Name" => ContainsCountryName(race.Name),
        "Umamusume Stakes" => race.Name?.Contains("Umamusume Stakes") == true,
        _ => false,
    };

    private static bool ContainsCountryName(string? name)
    {
        if (name == null) return false;
        // The match is a case-sensitive substring test.
        return new[] { "Japan", "Saudi Arabia", "Dubai", "France", "England", "America", "Australia", "Hong Kong", "Ireland" }
            .Any(name.Contains);
    }

    /// <summary>
    /// Bounds are inclusive: 1400 is Sprint, 1401 Mile, 2400 Medium, 2401 Long.
    /// </summary>
    private static string GetDistanceCategory(long distance) => distance switch
    {
        <= 1400 => "Sprint",
        <= 1800 => "Mile",
        <= 2400 => "Medium",
        _ => "Long",
    };

    /// <summary>
    /// Each year spans 24 turns counted from 1: turn 24 gives year 1, and turn 25 gives year 2.
    /// </summary>
    private static int GetYear(int turn) => (turn - 1) / 24 + 1;
}

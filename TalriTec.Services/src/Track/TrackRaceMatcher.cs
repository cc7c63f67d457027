/*
 * Pairs race records with course keys by converting each race's ground and direction text into
 * course codes, then comparing distance, surface, turn and venue name. The name comparison ignores
 * case and drops " Racecourse". A race can land under several keys, and only keys with at least
 * one race appear.
 */
namespace TalriTec.Services.Track;

using TalriTec.Common.Models;

public static class TrackRaceMatcher
{
    public static IReadOnlyDictionary<string, IReadOnlyList<UmaRace>> Match(
        IReadOnlyDictionary<string, TrackCourse> courses,
        IReadOnlyList<UmaRace> races)
    {
        var found = new Dictionary<string, List<UmaRace>>();
        foreach (var race in races)
        {
            if (race.TrackName is not { } track) continue;
            var name = track.Replace(" Racecourse", "").Trim();
            var surface = race.Ground == "Dirt" ? 2 : 1;
            // Any other direction becomes -1, which pairs only with courses whose Turn is -1.
            var turn = race.Direction switch { "Right" => 1, "Left" => 2, "4" => 4, _ => -1 };
            foreach (var (key, course) in courses)
            {
                if (course.Distance != race.Distance || course.Surface != surface || course.Turn != turn) continue;
                if (!string.Equals(TrackVenues.Name(course.RaceTrackId), name, StringComparison.OrdinalIgnoreCase)) continue;
                if (!found.TryGetValue(key, out var list)) found[key] = list = [];
                list.Add(race);
            }
        }
        return found.ToDictionary(entry => entry.Key, entry => (IReadOnlyList<UmaRace>)entry.Value);
    }
}

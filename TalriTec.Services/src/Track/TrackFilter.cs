/*
 * Decides whether a track course passes a set of user-chosen criteria, and turns numeric course
 * codes into display labels. Matches checks the criteria in turn and rejects on the first failure.
 * An empty set, a null Surface or a blank Name places no limit. MatchVenues applies Matches to
 * every entry of each venue.
 */
namespace TalriTec.Services.Track;

using TalriTec.Common.Models;

public sealed class TrackFilter
{
    public string Name { get; set; } = "";
    public HashSet<int> DistanceTypes { get; } = [];
    public int? Surface { get; set; }
    public HashSet<int> Turns { get; } = [];
    public HashSet<string> Grades { get; } = [];
    public bool SlopesOnly { get; set; }

    public bool Matches(string key, TrackCourse course, IReadOnlyList<UmaRace>? races = null)
    {
        if (!string.IsNullOrWhiteSpace(Name))
        {
            // Race names are joined into the searched text, so a query can hit a race title as
            // well as the venue name or course key. With no races, only the venue and key are
            // searched.
            var extra = races == null ? "" : string.Join(' ', races.Select(race => race.Name));
            var text = $"{TrackVenues.Name(course.RaceTrackId)} {key} {extra}";
            if (!text.Contains(Name.Trim(), StringComparison.OrdinalIgnoreCase)) return false;
        }
        if (DistanceTypes.Count > 0 && !DistanceTypes.Contains(course.DistanceType)) return false;
        if (Surface is { } surface && course.Surface != surface) return false;
        if (Turns.Count > 0 && !Turns.Contains(course.Turn)) return false;
        if (Grades.Count > 0 && !RaceGrades.Matching(races, Grades).Any()) return false;
        if (SlopesOnly && course.Slopes.Count == 0) return false;
        return true;
    }

    public List<(TrackVenue Venue, IReadOnlyList<TrackCourseEntry> Matches)> MatchVenues(IReadOnlyList<TrackVenue> venues)
    {
        // Venues keep their input order, and a venue with no passing entry is dropped rather than
        // returned with an empty list.
        return venues
            .Select(venue => (Venue: venue, Matches: (IReadOnlyList<TrackCourseEntry>)venue.Entries.Where(entry => Matches(entry.Key, entry.Course, entry.Races)).ToList()))
            .Where(match => match.Matches.Count > 0)
            .ToList();
    }

    public static string DistanceTypeName(int distanceType) =>
        distanceType switch { 1 => "Sprint", 2 => "Mile", 3 => "Medium", 4 => "Long", _ => $"Type {distanceType}" };

    public static string DirectionName(int turn) =>
        turn switch { 1 => "Right", 2 => "Left", 4 => "Straight", _ => $"Turn {turn}" };

    /// <summary>
    /// Any code other than 2 reads as Turf.
    /// </summary>
    public static string SurfaceName(int surface) => surface == 2 ? "Dirt" : "Turf";

    public static string HandednessName(int turn) =>
        turn switch { 1 => "right-handed", 2 => "left-handed", 4 => "straight", _ => DirectionName(turn) };
}

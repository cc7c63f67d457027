using TalriTec.Common.Models;

namespace TalriTec.Services.Track;

/// <summary>
/// Track venue names, and a view of the track legality catalog folded into one entry per venue.
/// </summary>
/// <remarks>
/// <para>
/// The track catalog is the legal layout set — <c>race_track_id</c> crossed with
/// <c>race_course_set_id</c> — so a venue appears once per layout. <see cref="Build" /> therefore keys on the
/// id and gives every venue its own entry carrying the layouts that use it.
/// </para>
/// </remarks>
public static class TrackVenues
{
    /// <summary>
    /// Venue ids the game uses for race_track_id. Any id not listed here still gets a label through
    /// Name, so this map only decides which venues read with a real name.
    /// </summary>
    private static readonly IReadOnlyDictionary<int, string> Names = new Dictionary<int, string>
    {
        [10001] = "Sapporo",
        [10002] = "Hakodate",
        [10003] = "Niigata",
        [10004] = "Fukushima",
        [10005] = "Nakayama",
        [10006] = "Tokyo",
        [10007] = "Chukyo",
        [10008] = "Kyoto",
        [10009] = "Hanshin",
        [10010] = "Kokura",
        [10101] = "Oi",
        [10201] = "Longchamp"
    };

    /// <summary>
    /// The name for a venue, falling back to a neutral label for an id that has no venue on record.
    /// </summary>
    public static string Name(int raceTrackId)
    {
        // Unknown ids never throw. For example, 10301 reads as "Track 10301", and that label then
        // sorts alongside the real names in Build.
        return Names.TryGetValue(raceTrackId, out string? name) ? name : $"Track {raceTrackId}";
    }

    /// <summary>
    /// Every known venue name, keyed by id.
    /// </summary>
    public static IReadOnlyDictionary<int, string> AllNames => Names;

    /// <summary>
    /// The distinct venues, one entry per <c>race_track_id</c>, ordered by name. A venue with several layouts
    /// carries them all, and <see cref="TrackVenue.Turn" /> is the one its name should read with.
    /// </summary>
    /// <param name="courses">The track catalog, keyed (an <c>enum_key</c>) to its turn direction and the shape it reads with.</param>
    /// <param name="raceMatches">
    /// The game's own past races, keyed the same way — which round each (venue, layout) was ever run in, the
    /// table's "Races" column. A layout played in none gets an empty list.
    /// </param>
    public static IReadOnlyList<TrackVenue> Build(
        IReadOnlyDictionary<string, TrackCourse> courses,
        IReadOnlyDictionary<string, IReadOnlyList<UmaRace>> raceMatches)
    {
        // Layouts are grouped by venue id, not by catalog key, so one venue with three layouts
        // becomes one entry holding three TrackCourseEntry items. Each layout keeps its own
        // enum_key, and the same key is looked up in raceMatches. A key with no past races gets an
        // empty list rather than a missing entry. An empty catalog yields an empty list. Names are
        // sorted with the default string comparer.
        return courses
            .GroupBy(entry => entry.Value.RaceTrackId)
            .Select(group => new TrackVenue(
                group.Key,
                Name(group.Key),
                DominantTurn(group.Select(entry => entry.Value)),
                group.Select(entry => new TrackCourseEntry(
                        entry.Key,
                        entry.Value,
                        raceMatches.GetValueOrDefault(entry.Key, [])))
                    .ToList()))
            .OrderBy(venue => venue.Name)
            .ToList();
    }

    /// <summary>
    /// The turn direction most of a venue's layouts run; a venue with layouts of both directions takes
    /// whichever it has more of.
    /// </summary>
    private static int DominantTurn(IEnumerable<TrackCourse> courses)
    {
        // Each group from GroupBy has at least one layout, so First always finds one. On a tie,
        // for example two right-handed and two left-handed layouts, OrderByDescending is stable.
        // The direction whose first layout appears earlier in the input therefore wins, so the
        // result depends on catalog order.
        return courses.GroupBy(course => course.Turn)
            .OrderByDescending(group => group.Count())
            .First()
            .Key;
    }
}

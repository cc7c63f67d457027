using TalriTec.Common;
using TalriTec.Common.Models;
using TalriTec.Data.Support;
using TalriTec.Services.Cm;
using TalriTec.Services.Track;

namespace TalriTec.Services;

/// <summary>
/// The race track courses from static data, loaded once on first use.
/// </summary>
public sealed class TrackCourseCatalog(StaticDataFiles staticFiles)
{
    /// <summary>
    /// Lazy defers reading the file until Courses is first read, and by default makes concurrent
    /// first reads share one load.
    /// </summary>
    private readonly Lazy<IReadOnlyDictionary<string, TrackCourse>> courses = new(
        () => Load(staticFiles));

    /// <summary>Track key to course, insertion-ordered track then distance.</summary>
    public IReadOnlyDictionary<string, TrackCourse> Courses => courses.Value;

    public TrackCourse? Find(string? key) => key is null ? null : Courses.GetValueOrDefault(key);

    /// <summary>
    /// The selected track's displayable facts -- shape, length, corners -- or <c>null</c>
    /// when the key does not name one.
    /// </summary>
    public CmTrackInfo? Resolve(string? key)
    {
        var course = Find(key);
        // The null check on course guarantees key was non-null, since Find returns null for a null
        // key.
        return course is null ? null : new CmTrackInfo(key!, course, Facts(key!, course));
    }

    /// <summary>The distinct tracks, ready for the picker.</summary>
    public IReadOnlyList<CmTrackOption> Options => Courses
        .Select(entry => new CmTrackOption(
            entry.Key,
            TrackVenues.Name(entry.Value.RaceTrackId),
            CmFormatters.TrackLabel(Facts(entry.Key, entry.Value))))
        .ToList();

    private static CmTrackFacts Facts(string key, TrackCourse course) => new(
        key,
        course.RaceTrackId,
        TrackVenues.Name(course.RaceTrackId),
        course.Distance,
        course.DistanceType,
        TrackFilter.DistanceTypeName(course.DistanceType),
        course.Surface,
        TrackFilter.SurfaceName(course.Surface),
        course.Turn,
        TrackFilter.DirectionName(course.Turn),
        course.Corners.Count,
        FinalStraight(course));

    /// <summary>
    /// Only a straight reaching the course distance counts as the finish straight; the last such
    /// one wins, and none gives null.
    /// </summary>
    private static int? FinalStraight(TrackCourse course) => course.Straights
        .Where(straight => straight.End >= course.Distance)
        .Select(straight => (int?)Math.Round(straight.End - straight.Start))
        .LastOrDefault();

    /// <summary>
    /// Re-inserting in sorted order gives the track-then-distance enumeration order that Options
    /// and the picker rely on.
    /// </summary>
    private static Dictionary<string, TrackCourse> Load(StaticDataFiles staticFiles)
    {
        var courses = staticFiles.Load<Dictionary<string, TrackCourse>>(
            "racetrack-data.json", true, UmaJson.Options);
        // A missing or empty file yields an empty catalog, so Find and Resolve return null rather
        // than throwing.
        return courses is null
            ? new Dictionary<string, TrackCourse>()
            : courses
                .OrderBy(entry => entry.Value.RaceTrackId)
                .ThenBy(entry => entry.Value.Distance)
                .ToDictionary(entry => entry.Key, entry => entry.Value);
    }
}

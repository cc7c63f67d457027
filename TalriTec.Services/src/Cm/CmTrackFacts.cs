/*
 * Facts about one course, found by course key; CmFormatters.TrackLabel builds picker labels from
 * four of these fields.
 */
namespace TalriTec.Services.Cm;

public sealed record CmTrackFacts(
    string CourseKey,
    int RaceTrackId,
    string Venue,
    int DistanceMeters,
    int DistanceType,
    string DistanceCategory,
    int Surface,
    string SurfaceName,
    int Turn,
    string Direction,
    int Corners,
    int? FinalStraightMeters);

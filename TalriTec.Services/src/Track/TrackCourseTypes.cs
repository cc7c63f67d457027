/*
 * Immutable records model a venue whose entries each pair a string key with a course and its
 * races; each course lists its corner, straight and slope segments.
 */
using System.Collections.Generic;
using TalriTec.Common.Models;

namespace TalriTec.Services.Track
{
    public sealed record TrackCourse(
        int RaceTrackId,
        int Distance,
        int Surface,
        int Turn,
        int DistanceType,
        IReadOnlyList<TrackCorner> Corners,
        IReadOnlyList<TrackStraight> Straights,
        IReadOnlyList<TrackSlope> Slopes);

    public sealed record TrackCorner(double Start, double Length);

    /// <summary>
    /// Straights give an end position, while corners and slopes give a length instead.
    /// </summary>
    public sealed record TrackStraight(double Start, double End, int FrontType);

    public sealed record TrackSlope(double Start, double Length, int Slope);

    public sealed record TrackCourseEntry(string Key, TrackCourse Course, IReadOnlyList<UmaRace> Races);

    public sealed record TrackVenue(int Id, string Name, int Turn, IReadOnlyList<TrackCourseEntry> Entries);
}

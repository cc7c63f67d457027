/*
 * Derives layout data for one course: fixed race legs from the distance, contiguous segments from
 * its corner and straight ranges, and an elevation profile from its slopes. Each builder reads
 * only the TrackCourse or distance it is given. SampleCourse supplies a fixed course to feed them.
 */
namespace TalriTec.Services.Track;

public static class TrackGeometry
{
    /// <summary>
    /// The legs split at 1/6, 2/3 and 5/6 of the distance. They are computed in double, so 2500
    /// gives 416.67, 1666.67 and 2083.33 rather than truncated whole numbers.
    /// </summary>
    public static IReadOnlyList<TrackLeg> BuildLegs(int distance) =>
    [
        new("opening", RaceLeg.Opening, 0, distance / 6d),
        new("middle", RaceLeg.Middle, distance / 6d, distance * 2d / 3d),
        new("final", RaceLeg.Final, distance * 2d / 3d, distance * 5d / 6d),
        new("last spurt", RaceLeg.LastSpurt, distance * 5d / 6d, distance),
    ];

    /// <summary>The course split into where rules treat corners from where they treat straights;
    /// everything uncovered in between is <see cref="TrackSegmentKind.StartRun" />.</summary>
    public static IReadOnlyList<TrackSegment> BuildSegments(TrackCourse course)
    {
        var covered = new List<(double Start, double End, TrackSegmentKind Kind)>();
        foreach (var corner in course.Corners)
            covered.Add((corner.Start, corner.Start + corner.Length, TrackSegmentKind.Corner));
        foreach (var straight in course.Straights)
            covered.Add((straight.Start, straight.End, TrackSegmentKind.Straight));
        // Sorting by start lets one forward pass fill the gaps using a cursor. On SampleCourse the
        // first corner starts at 100, so a StartRun from 0 to 100 is emitted and the remaining
        // ranges tile edge to edge.
        covered.Sort((left, right) => left.Start.CompareTo(right.Start));

        var segments = new List<TrackSegment>();
        double cursor = 0;
        foreach (var (start, end, kind) in covered)
        {
            // Clamping to the cursor trims overlap with the previous range. A range ending at or
            // before the cursor is skipped, so the cursor never moves back.
            var begin = Math.Max(start, cursor);
            if (begin > cursor) segments.Add(new(cursor, begin, TrackSegmentKind.StartRun));
            if (end > begin)
            {
                segments.Add(new(begin, end, kind));
                cursor = end;
            }
        }
        if (cursor < course.Distance) segments.Add(new(cursor, course.Distance, TrackSegmentKind.StartRun));

        // Only the last straight that reaches the full distance becomes HomeStraight; if no
        // straight ends at the finish, none is relabelled.
        for (var index = segments.Count - 1; index >= 0; index -= 1)
        {
            if (segments[index].Kind != TrackSegmentKind.Straight || segments[index].End < course.Distance) continue;
            segments[index] = segments[index] with { Kind = TrackSegmentKind.HomeStraight };
            break;
        }
        return segments;
    }

    /// <summary>Elevation at every slope edge (flat between them).</summary>
    public static TrackElevation BuildElevation(TrackCourse course)
    {
        var points = new List<ElevationPoint> { new(0, 0) };
        double height = 0, lowest = 0, highest = 0;
        foreach (var slope in course.Slopes.OrderBy(slope => slope.Start))
        {
            // A flat point is added only when a slope starts after the last point, so back-to-back
            // slopes share one edge point.
            if (slope.Start > points[^1].Position) points.Add(new(slope.Start, height));
            // Slope is divided by a million and multiplied by length. SampleCourse rises 20,000 /
            // 1,000,000 × 110 = 2.2 over its first slope and ends at 1.4, with lowest -0.8 and
            // highest 5.2.
            height += (double)slope.Slope / 1_000_000 * slope.Length;
            points.Add(new(slope.Start + slope.Length, height));
            lowest = Math.Min(lowest, height);
            highest = Math.Max(highest, height);
        }
        if (points[^1].Position < course.Distance) points.Add(new(course.Distance, height));
        return new(points, lowest, highest, course.Slopes.Count > 0);
    }

    public static TrackCourse SampleCourse { get; } = new(
        10005, 2_500, 1, 1, 4,
        Corners: [new(100, 146), new(246, 250), new(875, 250), new(1_125, 250), new(1_700, 250), new(1_950, 240)],
        Straights:
        [
            new(496, 875, 1),
            new(1_375, 1_700, 2),
            new(2_190, 2_500, 1),
        ],
        Slopes:
        [
            new(621, 110, 20_000), new(825, 200, 15_000),
            new(1_125, 400, -15_000), new(2_325, 110, 20_000),
        ]);
}

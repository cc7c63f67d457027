
namespace TalriTec.Services.Track;

/// <summary>Represents a segment of a given kind between two distances along the track.</summary>
public sealed record TrackSegment(double Start, double End, TrackSegmentKind Kind)
{
    /// <summary>Gets the length of the segment in meters.</summary>
    public double Length => End - Start;
}

/// <summary>Represents a single point on the track elevation profile.</summary>
public sealed record ElevationPoint(double Position, double Height);

/// <summary>Represents a single race leg section of the track.</summary>
/// <param name="Name">Section label, e.g., "S1", "S2", "S3", "S4".</param>
/// <param name="Kind">Race leg classification.</param>
/// <param name="Start">Start distance in meters.</param>
/// <param name="End">End distance in meters.</param>
public sealed record TrackLeg(string Name, RaceLeg Kind, double Start, double End)
{
    /// <summary>Gets the length of the leg in meters.</summary>
    public double Length => End - Start;
}

/// <summary>Represents elevation data calculated from populated slopes.</summary>
/// <param name="Points">Elevation points along the track, one per slope start.</param>
/// <param name="MinHeight">Lowest height in meters.</param>
/// <param name="MaxHeight">Highest height in meters.</param>
/// <param name="HasSlopes">Whether populated elevation data exists.</param>
public sealed record TrackElevation(
    IReadOnlyList<ElevationPoint> Points,
    double MinHeight,
    double MaxHeight,
    bool HasSlopes)
{
    /// <summary>Gets the net elevation change, taken as the height of the last point.</summary>
    public double NetChange => Points.Count > 0 ? Points[^1].Height : 0;
}

/*
 * Derives lap count and finish position on the lap from a race's distance, lap length and start
 * percent.
 */
using System.Collections.Generic;

namespace TalriTec.Services.Track;

public static class RaceFormatters
{
    /// <summary>Wraps a lap percentage into 0 (inclusive) to 100 (exclusive).</summary>
    public static double Wrap(double percent) => ((percent % 100.0) + 100.0) % 100.0;
}

public record Landmark(
    string Label,
    double FromMeters,
    double ToMeters,
    string CssClass);

public record RaceInfo(
    string Key,
    string Name,
    int Distance,
    double LapMeters,
    double StartPercent,
    string Route,
    IReadOnlyList<Landmark> Landmarks)
{
    public string DistanceLabel => $"{Distance}m · Turf";
    public double Laps => Distance / LapMeters;
    /// <summary>
    /// For example, 2400m on a 1600m lap from 20 gives 1.5 laps and 170, which wraps to 70.
    /// </summary>
    public double FinishPercent => RaceFormatters.Wrap(StartPercent + Laps * 100.0);

    /// <summary>
    /// This is not wrapped, so the result can exceed 100.
    /// </summary>
    public double OffsetForMeters(double meters) =>
        StartPercent + meters / LapMeters * 100.0;
}

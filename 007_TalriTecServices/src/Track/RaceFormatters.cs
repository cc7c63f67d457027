using System.Collections.Generic;

namespace TalriTec.Services.Track;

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
    public double Laps => (double)Distance / LapMeters;
    public double FinishPercent => RaceFormatters.Wrap(StartPercent + Laps * 100.0);

    public double OffsetForMeters(double meters) =>
        StartPercent + meters / LapMeters * 100.0;
}

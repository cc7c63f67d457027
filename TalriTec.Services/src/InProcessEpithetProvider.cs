using TalriTec.Data.Support;
using TalriTec.Services.Planner;

namespace TalriTec.Services;

/// <summary>
/// Serves the Trackblazer epithets from the static data file <c>trackblazer-epithets.json</c>,
/// read once; a missing file gives an empty list.
/// </summary>
public sealed class InProcessEpithetProvider(StaticDataFiles staticFiles) : IEpithetProvider
{
    private readonly Lazy<List<TrackblazerEpithet>> epithets =
        new(() => staticFiles.Load<List<TrackblazerEpithet>>("trackblazer-epithets.json") ?? []);

    public Task<List<TrackblazerEpithet>> GetAsync() => Task.FromResult(epithets.Value);
}

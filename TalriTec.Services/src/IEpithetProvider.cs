/*
 * Loads a list of Trackblazer epithets asynchronously from whatever source an implementation uses.
 */
using TalriTec.Services.Planner;

namespace TalriTec.Services;

public interface IEpithetProvider
{
    Task<List<TrackblazerEpithet>> GetAsync();
}

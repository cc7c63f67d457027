/*
 * A matched value exposing its name, match quality and the source it was read from.
 */
namespace TalriTec.Services.Veterans;

public interface IMatchedCell
{
    string Name { get; }
    MatchQuality Quality { get; }
    ReadSource Source { get; }
}

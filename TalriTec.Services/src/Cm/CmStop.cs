/*
 * A named point in time, flagged minor only when asked.
 */
namespace TalriTec.Services.Cm;

public record CmStop(string Name, DateTimeOffset At, bool IsMinor = false);

namespace TalriTec.GameData;

/// <summary>
/// Which catalogue an event row of the shared events table belongs to.
/// </summary>
public enum EventSource
{
    Career,
    Support,
    Scenario,
}

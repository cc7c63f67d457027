namespace TalriTec.Services;

/// <summary>A decoded race-plan share code: its name and the (race, turn) picks.</summary>
public record RacePlan(string Name, IReadOnlyList<(long RaceId, int Turn)> Selections)
{
    public bool Trackblazer { get; init; }
    public int? UmaCardId { get; init; }
}

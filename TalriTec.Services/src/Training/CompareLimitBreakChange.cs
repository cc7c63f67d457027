namespace TalriTec.Services.Training;

/// <summary>
/// A compared card's new limit break level, keyed by its column id.
/// </summary>
public record CompareLimitBreakChange(int ColumnId, int LimitBreak);

namespace TalriTec.Services.Roster;

/// <summary>
/// Selectable imported roster entry.
/// </summary>
/// <param name="Index">Index into the ingested roster collection.</param>
/// <param name="Label">Human-readable label shown in the selection list.</param>
/// <param name="Level">Optional card level shown alongside the label.</param>
public record RosterIngestOption(int Index, string Label, int? Level = null);

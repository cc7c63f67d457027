namespace TalriTec.Services.Training;

/// <summary>
/// Reorders compared columns by id, from a source column to a target column.
/// </summary>
public record CompareReorder(int SourceColumnId, int TargetColumnId);

using TalriTec.Common.Models;

namespace TalriTec.Services.Training;

/// <summary>
/// A card added to the compare list, with its limit-break level.
/// </summary>
public record CompareCardModel(int ColumnId, UmaSupportCard Card, int LimitBreak);

using System.Collections.Generic;
using System.Linq;

namespace TalriTec.Services.Training;

/// <summary>
/// Pure view model for one stat row of the card comparison.
/// </summary>
public record CompareStatRow(int TypeId, string Name, IReadOnlyList<int> Values, int Best)
{
    public bool HasWinner => Best > 0 && Values.Count(v => v > 0) > 1;
}

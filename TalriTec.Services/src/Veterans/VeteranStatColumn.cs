namespace TalriTec.Services.Veterans;

/// <summary>
/// View-only column model for the veteran profile detail.
/// </summary>
public record VeteranStatColumn(string Label, string Icon, string Color, int Value)
{
    public bool IsSet => Value > 0;
    public int Rank => VeteranRanks.OfStat(Value);
}

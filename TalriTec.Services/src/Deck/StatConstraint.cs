namespace TalriTec.Services.Deck;

/// <summary>
/// A minimum-value stat constraint used by the deck filter.
/// </summary>
public sealed class StatConstraint
{
    /// <summary>
    /// Defaults start a constraint at a minimum of 1 with AnyNonZero set; CopyFrom copies all four
    /// fields.
    /// </summary>
    public int TypeId { get; set; }
    public string Name { get; set; } = "";
    public int MinValue { get; set; } = 1;
    public bool AnyNonZero { get; set; } = true;
}

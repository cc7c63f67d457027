namespace TalriTec.Services.Supports;

/// <summary>
/// Groups a skill's effects (the distinct <c>enum_support_effect.type_id</c> values) into player-friendly
/// buckets — training, head start, races, skill hints — so the catalog's skill tables can lay out one panel
/// per topic instead of a single wide table.
/// </summary>
/// <remarks>
/// <para>
/// The buckets below line up against the enum's ranges by reading what the effects do, so every skill
/// presents its groups the same way.
/// </para>
/// </remarks>
public static class SupportEffectGroups
{
    /// <summary>
    /// The bucket an effect type belongs to. Unknown types fall into "Special" so a future addition degrades
    /// to visible-but-lumped rather than dropped silently.
    /// </summary>
    public static string For(int typeId)
    {
        // The ranges do not overlap, so the order of the arms does not change any result. "and"
        // binds tighter than "or", so the Skills arm means 17–19 plus 30 on its own. Every id
        // outside the listed ranges goes to "Special": 0, negatives, 25–29 and 31 and up. For
        // example, 27 becomes "Special" and 30 becomes "Skills & hints".
        return typeId switch
        {
            >= 1 and <= 8 => "Training",
            >= 9 and <= 14 => "Head start",
            >= 20 and <= 24 => "Stat caps",
            >= 15 and <= 16 => "Races",
            >= 17 and <= 19 or 30 => "Skills & hints",
            _ => "Special"
        };
    }

    /// <summary>
    /// The buckets in the order a skill lists them: what the card does, then what it adds beyond its
    /// training, then the race-facing odds and abilities.
    /// </summary>
    public static readonly IReadOnlyList<string> Order =
    [
        "Training",
        "Head start",
        "Stat caps",
        "Races",
        "Skills & hints",
        "Special"
    ];
}

namespace TalriTec.Services.Veterans;

/// <summary>One chosen-skill row of the prefilled donation prompt, mutable while it is on screen: the player swaps any read for another known skill, drops a row, or rescues one from Unrecognized. Comparison and explanation still read the match's recorded <see cref="MatchedSkill"/>; only the submitted skill ids reflect this.</summary>
public sealed class ReviewSkill(MatchedSkill read)
{
    public MatchedSkill Read { get; } = read;

    /// <summary>The skill that will be donated: the read's own id until the player picks another.</summary>
    public int ChosenId { get; private set; } = read.SkillId;

    /// <summary>
    /// Unresolved reads start dropped until kept or swapped.
    /// </summary>
    public bool Kept { get; private set; } = read.Resolved;

    public MatchQuality Quality => Read.Quality;

    /// <summary>Decided: swapped to another skill or confirmed as the read. A row that is neither and not dropped blocks the post until confirmed or swapped.</summary>
    public bool Settled { get; private set; }

    /// <summary>
    /// Compares against the read's id, so choosing the read's own id again is not a swap.
    /// </summary>
    public bool Swapped => ChosenId != Read.SkillId;

    public void Choose(int skillId)
    {
        ChosenId = skillId;
        // Choosing an id of zero or less drops the row while still settling it.
        Kept = skillId > 0;
        Settled = true;
    }

    public void Confirm() => Settled = true;

    /// <summary>Found the read again in Unrecognized: kept as read.</summary>
    public void Keep() => Kept = ChosenId > 0;

    public void Drop() => Kept = false;
}

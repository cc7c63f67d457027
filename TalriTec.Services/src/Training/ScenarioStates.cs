namespace TalriTec.Services.Training;

/// <summary>
/// Per-tile Aoháru state: Flames, linked participants and the normal and extreme bursts.
/// </summary>
public record AoharuTileState(
    int Flames, int LinkedParticipants, int NormalBursts, int ExtremeBursts)
{
    public static readonly AoharuTileState None = new(0, 0, 0, 0);

    /// The members this tile bursts.
    public int BurstingMembers => NormalBursts + ExtremeBursts;

    public AoharuBurst BurstKind =>
        ExtremeBursts > 0 ? AoharuBurst.Extreme :
        NormalBursts > 0 ? AoharuBurst.Normal : AoharuBurst.None;
}

public record MantTileState(
    MantMegaphone Megaphone, MantAnkleWeights AnkleWeights)
{
    public static readonly MantTileState None =
        new(MantMegaphone.None, MantAnkleWeights.None);
}

/// <summary>
/// One Grand Live facility's training gain and friendship effect.
/// </summary>
public record GrandLiveTileState(TrainingGains TrainingGain, int FriendshipEffectPercent)
{
    public static readonly GrandLiveTileState None = new(new TrainingGains(0, 0, 0, 0, 0, 0), 0);
}

namespace TalriTec.Services.Deck;

/// <summary>
/// Reference deck presets, hardcoded.
/// </summary>
public static class DeckPresets
{
    /// <summary>
    /// Six card ids, kept in this order.
    /// </summary>
    public static readonly DeckPreset Reference = new(
        "Speed/Power/Wit reference",
        [30_028, 30_078, 30_074, 20_003, 30_010, 20_012]);
}

namespace TalriTec.Common.Models;

public record UmaDatasetCounts(int CharacterCards, int SupportCards, int Skills)
{
    /// <summary>Total character cards in the global server's dataset.</summary>
    public int GlobalCharacterCards { get; init; }

    /// <summary>Total support cards in the global server's dataset. See
    /// <see cref="GlobalCharacterCards"/>.</summary>
    public int GlobalSupportCards { get; init; }
}

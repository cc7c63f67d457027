namespace TalriTec.Services.Veterans;

using TalriTec.Abstractions;
using TalriTec.Common.Models;

/// <summary>
/// A cheap fingerprint of the active dataset — just row counts per table. Comparing a
/// stored stamp with <c>await DatasetStamp.OfAsync(data)</c> tells whether the data changed.
/// </summary>
public record DatasetStamp(int CharacterCards, int SupportCards, int Skills, int Sparks)
{
    /// <summary>Fingerprints the active dataset. One round of count queries — call it once and reuse.</summary>
    public static async Task<DatasetStamp> OfAsync(IUmaDataClient data)
    {
        var counts = await data.GetCountsAsync();

        return new DatasetStamp(
            CharacterCards: counts.CharacterCards,
            SupportCards: counts.SupportCards,
            Skills: counts.Skills,
            Sparks: (await data.GetSparksAsync()).Count
        );
    }
}

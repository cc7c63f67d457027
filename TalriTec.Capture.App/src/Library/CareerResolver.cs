using TalriTec.Abstractions;
using TalriTec.Common.Models;
using TalriTec.Services.Veterans;

namespace TalriTec.Capture.Library;

/// <summary>
/// The game data a captured career is matched against, loaded once and then read synchronously:
/// names, the review's issues, and the dataset stamp a bundle carries.
/// </summary>
public sealed class CareerResolver(IUmaDataClient data, SupportTileCatalog tiles)
{
    private IReadOnlyList<UmaCharacterCardSummary> cards = [];
    private IReadOnlyList<UmaSupportCardSummary> supports = [];
    private IReadOnlyList<UmaSpark> sparks = [];
    private IReadOnlySet<int> eligible = new HashSet<int>();
    private Task<DatasetStamp>? stamp;

    public IReadOnlyDictionary<int, UmaCharacterCardSummary> Cards { get; private set; } = new Dictionary<int, UmaCharacterCardSummary>();
    public IReadOnlyDictionary<int, UmaSkillSummary> Skills { get; private set; } = new Dictionary<int, UmaSkillSummary>();
    public IReadOnlyDictionary<int, UmaSupportCardSummary> Supports { get; private set; } = new Dictionary<int, UmaSupportCardSummary>();
    public IReadOnlyDictionary<int, UmaSpark> Sparks { get; private set; } = new Dictionary<int, UmaSpark>();

    internal async Task LoadAsync()
    {
        cards = await data.GetCharacterCardsAsync();
        supports = await data.GetSupportsAsync();
        sparks = await data.GetSparksAsync();
        Skills = (await data.GetSkillsAsync()).ToDictionary(skill => skill.Id);
        Cards = cards.ToDictionary(card => card.CardId);
        Supports = supports.ToDictionary(support => support.SupportId);
        Sparks = sparks.ToDictionary(spark => spark.GroupId);
        eligible = ScreenshotMatcher.Eligible(supports);
    }

    /// <summary>The uma's name, or "" for a card the data does not know.</summary>
    public string CardName(int cardId) => Cards.TryGetValue(cardId, out var card) ? card.Name : "";

    public IReadOnlyList<ReviewIssue> Issues(ScreenshotReview review, bool everything) =>
        ReviewIssues.For(review, cards, Skills, supports, sparks, everything);

    public Task<DatasetStamp> StampAsync() => stamp ??= DatasetStamp.OfAsync(data);

    /// <summary>A career's readings, one per frame, matched, merged and stitched into one review.</summary>
    public ScreenshotReview Resolve(IReadOnlyList<ScreenshotReading> readings)
    {
        var matches = readings
            .Select((reading, shot) => ScreenshotMatcher.Match(reading, cards, Skills, shot, tiles.Tiles, eligible))
            .ToList();
        return ScreenshotReview.Of(ScreenshotMerge.Of(matches), SparkStitcher.Stitch(readings, sparks), cards);
    }
}

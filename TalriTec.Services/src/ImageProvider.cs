/*
 * Builds image URLs as strings and never calls the API. Most methods pass a kind folder, an id and
 * a variant name to one shared formatter, so all those URLs follow a single pattern. The misc
 * images are the exception: they use an escaped file name and get no variant or ".webp" suffix.
 */
using TalriTec.Abstractions;
using TalriTec.Common.Models;

namespace TalriTec.Services;

/// <summary>
/// Image URLs under the site's image API: every image is
/// <c>{BaseUrl}/api/v1/images/{kind}/{id}/{variant}.webp</c>.
/// </summary>
public sealed class ImageProvider(ApiOptions options) : IImageProvider
{
    private string Image(string kind, object id, string variant) =>
        $"{options.BaseUrl.TrimEnd('/')}/api/v1/images/{kind}/{id}/{variant}.webp";

    public string CharacterCardUrl(int cardId) => Image("characters", cardId, "card");
    public string CharacterIconUrl(int cardId) => Image("characters", cardId, "icon");
    public string SkillIconUrl(int iconId) => Image("skills", iconId, "icon");
    public string RaceBannerUrl(long raceId) => Image("races", raceId, "banner");
    public string SupportCardImageUrl(int supportId) => Image("support-cards", supportId, "card");
    public string SupportCardArtUrl(int supportId) => Image("support-cards", supportId, "art");
    public string SupportCardSlotImageUrl(int supportId) => Image("support-cards", supportId, "slot");
    public string SupportCardSlotArtUrl(int supportId) => Image("support-cards", supportId, "slot-art");
    public string SupportCardThumbnailUrl(int supportId) => Image("support-cards", supportId, "thumb");
    public string SupportCardIconUrl(int supportId) => Image("support-cards", supportId, "icon");
    /// <summary>
    /// The file name is escaped, so a '/' or space inside it cannot add path segments.
    /// </summary>
    public string MiscImageUrl(string fileName) => $"{options.BaseUrl.TrimEnd('/')}/api/v1/images/misc/{Uri.EscapeDataString(fileName)}";
    public string ScenarioIconUrl(int scenarioId) => Image("scenarios", scenarioId, "icon");
    public string LiveSongJacketUrl(int liveId) => Image("lives", liveId, "jacket");
    /// <summary>
    /// The enum's member name, lowercased, stands in for the id in the path.
    /// </summary>
    public string CmZodiacIconUrl(CmZodiacSign zodiac) => Image("zodiac", zodiac.ToString().ToLowerInvariant(), "icon");
    public string CmZodiacBannerUrl(CmZodiacSign zodiac) => Image("zodiac", zodiac.ToString().ToLowerInvariant(), "banner");
    /// <summary>
    /// DeckCodec codes use only letters, digits, '.' and '-', which escaping leaves unchanged, so
    /// codes built by DeckCodec pass through as they are.
    /// </summary>
    public string DeckShareImageUrl(string deckCode) => Image("decks", Uri.EscapeDataString(deckCode), "share");
}

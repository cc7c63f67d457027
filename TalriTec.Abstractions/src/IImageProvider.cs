using TalriTec.Common.Models;

namespace TalriTec.Abstractions;

/// <summary>
/// Image URL composition, kept platform-neutral so every target composes
/// the same paths.
/// </summary>
public interface IImageProvider
{
    /// <summary>
    /// Character portrait URL.
    /// </summary>
    string CharacterCardUrl(int cardId);

    /// <summary>Character icon URL.</summary>
    string CharacterIconUrl(int cardId);

    /// <summary>Skill icon URL.</summary>
    string SkillIconUrl(int iconId);

    /// <summary>
    /// Race banner URL.
    /// </summary>
    string RaceBannerUrl(long raceId);

    /// <summary>
    /// Support-card card-art URL.
    /// </summary>
    string SupportCardImageUrl(int supportId);

    /// <summary>
    /// Raw support illustration URL.
    /// </summary>
    string SupportCardArtUrl(int supportId);

    /// <summary>
    /// Support-card slot-member URL.
    /// </summary>
    string SupportCardSlotImageUrl(int supportId);

    /// <summary>
    /// Raw support illustration used for a slot member.
    /// </summary>
    string SupportCardSlotArtUrl(int supportId);

    /// <summary>
    /// Support-card list/table thumbnail.
    /// </summary>
    string SupportCardThumbnailUrl(int supportId);

    /// <summary>Support-card type icon URL.</summary>
    string SupportCardIconUrl(int supportId);

    /// <summary>Misc icon URL by file name.</summary>
    string MiscImageUrl(string fileName);

    /// <summary>Scenario icon URL.</summary>
    string ScenarioIconUrl(int scenarioId);

    /// <summary>Live song jacket URL.</summary>
    string LiveSongJacketUrl(int liveId);

    /// <summary>CM zodiac badge icon URL.</summary>
    string CmZodiacIconUrl(CmZodiacSign zodiac);

    /// <summary>CM zodiac event banner URL.</summary>
    string CmZodiacBannerUrl(CmZodiacSign zodiac);

    /// <summary>Deck-share card image URL for a deck code.</summary>
    string DeckShareImageUrl(string deckCode);
}

using TalriTec.Abstractions;
using TalriTec.Common.Models;

namespace TalriTec.Services.Deck;

/// <summary>
/// Builds the title/description/image-url shown for a chat embed when a deck
/// is loaded via a share link.
/// </summary>
public static class DeckShareSummary
{
    /// <summary>
    /// Used when the deck has no cards.
    /// </summary>
    private const string DefaultDescription =
        "Build and score a support-card deck for your training.";

    /// <summary>
    /// A blank or whitespace name gives "Deck Builder"; "Mine" gives "Mine - Deck Builder".
    /// </summary>
    public static string Title(string deckName) =>
        string.IsNullOrWhiteSpace(deckName) ? "Deck Builder" : deckName + " - Deck Builder";

    /// <summary>The image URL for a deck short-id. Null when no code is set.</summary>
    public static string? ImageUrl(IImageProvider images, string deckCode) =>
        string.IsNullOrWhiteSpace(deckCode) ? null : images.DeckShareImageUrl(deckCode);

    /// <summary>Card count followed by the comma-joined list of char names.</summary>
    public static string Description(IReadOnlyList<UmaSupportCard> cards) =>
        cards.Count == 0
            ? DefaultDescription
            : $"{cards.Count} support {(cards.Count == 1 ? "card" : "cards")}: "
              + string.Join(", ", cards.Select(c => c.CharName));
}

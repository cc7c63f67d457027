/*
 * Costume themes a card variant can carry; the character search turns each into a lowercase tag.
 */
namespace TalriTec.Data.Search;

public enum VariantTheme
{
    Summer = 0,
    Valentine = 1,
    Cheerleader = 2,
    Christmas = 3,
    Winter = 4,
    Camping = 5,
    NewYear = 6,
    Halloween = 7,
    Festival = 8,
    Anime = 9,
    Wedding = 10,
    Fantasy = 11,
    Ballroom = 12,
    Special = 13,
}

/*
 * Immutable record with value equality that holds a character id, a card id and a name.
 */
namespace TalriTec.Services.AimForStars;

public record ScoutUma(int CharId, int CardId, string Name);

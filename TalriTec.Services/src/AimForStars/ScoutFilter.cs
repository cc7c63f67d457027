/*
 * Four filter choices: all entries, or only missing, owned or scouted ones.
 */
namespace TalriTec.Services.AimForStars;

public enum ScoutFilter
{
    All,
    Missing,
    Owned,
    Scouted,
}

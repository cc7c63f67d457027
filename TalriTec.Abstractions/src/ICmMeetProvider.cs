using TalriTec.Common.Models;

namespace TalriTec.Abstractions;

/// <summary>
/// Loads the Chinese Zodiac Year meet list.
/// </summary>
public interface ICmMeetProvider
{
    /// <summary>
    /// Returns every CM meet.
    /// </summary>
    Task<List<CmMeet>> GetAsync();
}

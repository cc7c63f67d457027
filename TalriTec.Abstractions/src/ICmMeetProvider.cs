using TalriTec.Common.Models;

namespace TalriTec.Abstractions;

/// <summary>
/// Loads the CM meet list.
/// </summary>
public interface ICmMeetProvider
{
    /// <summary>
    /// Returns every CM meet.
    /// </summary>
    Task<List<CmMeet>> GetAsync();
}

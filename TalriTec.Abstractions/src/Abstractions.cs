/*
 * Defines the contracts for loading and saving roster and veteran lists, the selected roster id
 * and legacy roster data, and for getting the current user id, plus two store key names and a
 * veteran origin enum.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalriTec.Abstractions
{
    public interface IUmaRosterStorage
    {
        Task<IReadOnlyList<StoredUmaRoster>> GetAllAsync();
        Task SaveAllAsync(IReadOnlyList<StoredUmaRoster> rosters);
        Task<string?> GetSelectedIdAsync();
        /// <summary>
        /// The id is nullable, so callers can also store that no roster is selected.
        /// </summary>
        Task SaveSelectedIdAsync(string? id);
        Task<LegacyUmaRosterData?> ReadLegacyAsync();
        Task ClearLegacyAsync();
    }

    public interface IUserContext
    {
        Task<string?> GetUserIdAsync();
    }

    public static class UserStateStoreKeys
    {
        public const string Local = "local";
        public const string Database = "database";
    }

    public interface IVeteranStorage
    {
        Task<IReadOnlyList<Veteran>> GetAllAsync();
        Task SaveAllAsync(IReadOnlyList<Veteran> umas);
    }

    public enum VeteranOrigin
    {
        Career,
        Lineage,
        Raid,
        Manual
    }
}

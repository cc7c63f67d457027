/*
 * Picks which named connection string the data layer uses: a Database:Mode value of LocalMirror,
 * in any letter case, selects UmaLocal, and any other value selects Uma.
 */
using System;
using Microsoft.Extensions.Configuration;

namespace TalriTec.Data;

public static class DatabaseMode
{
    public const string ConfigurationKey = "Database:Mode";
    public const string LiveConnectionStringKey = "Uma";
    public const string LocalMirrorConnectionStringKey = "UmaLocal";
    private const string LocalMirrorValue = "LocalMirror";

    /// <summary>
    /// An unset key gives null, which never equals the value, so an unset mode reads as false and
    /// falls back to the live key.
    /// </summary>
    public static bool IsLocalMirror(IConfiguration configuration) =>
        string.Equals(
            configuration[ConfigurationKey],
            LocalMirrorValue,
            StringComparison.OrdinalIgnoreCase);

    public static string ConnectionStringKey(IConfiguration configuration) =>
        IsLocalMirror(configuration)
            ? LocalMirrorConnectionStringKey
            : LiveConnectionStringKey;
}

using Microsoft.EntityFrameworkCore;

namespace TalriTec.GameData;

/// <summary>
/// Both overloads configure the same history table, so runtime and design-time contexts agree on
/// where applied migrations are recorded.
/// </summary>
public static class GameDataDbContextOptions
{
    /// <summary>
    /// Configures Npgsql with this project's own migrations history table in the "game" schema.
    /// </summary>
    public static DbContextOptionsBuilder UseGameData(this DbContextOptionsBuilder builder, string connectionString)
        => builder.UseNpgsql(connectionString, npgsql => npgsql.MigrationsHistoryTable("__EFMigrationsHistory", "game"));

    /// <summary>The generic form, on the same table.</summary>
    public static DbContextOptionsBuilder<TContext> UseGameData<TContext>(this DbContextOptionsBuilder<TContext> builder, string connectionString) where TContext : DbContext
        => (DbContextOptionsBuilder<TContext>)((DbContextOptionsBuilder)builder).UseGameData(connectionString);
}

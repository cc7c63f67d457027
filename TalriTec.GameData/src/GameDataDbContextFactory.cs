using System.IO;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.Extensions.Configuration;

namespace TalriTec.GameData;

/// <summary>
/// Lets the EF tooling construct this context at design time, without needing a running host.
///
/// The connection string comes from the TALRITEC_GAMEDATA_CONNECTION environment variable if it
/// is set, otherwise from ConnectionStrings:Uma in the configuration built below.
/// </summary>
public class GameDataDbContextFactory : IDesignTimeDbContextFactory<GameDataDbContext>
{
    private const string LocalSettingsFile = "appsettings.Local.json";
    private const string LiveConnectionStringKey = "Uma";

    public GameDataDbContext CreateDbContext(string[] args)
    {
        IConfigurationRoot configuration = BuildDesignTimeConfiguration();
        // The environment variable wins over both settings files and even over
        // ConnectionStrings__Uma from the environment, because it is checked before configuration
        // is consulted at all.
        string connectionString = Environment.GetEnvironmentVariable("TALRITEC_GAMEDATA_CONNECTION")
            ?? configuration.GetConnectionString(LiveConnectionStringKey)
            ?? throw new InvalidOperationException(
                "No connection string. Expected a TALRITEC_GAMEDATA_CONNECTION environment " +
                "variable - which is how you migrate anything but the shared database - or " +
                $"ConnectionStrings:{LiveConnectionStringKey} in an {LocalSettingsFile} at the repo root " +
                $"or in a project directory. Looked from: {Directory.GetCurrentDirectory()}");

        // Goes through the same options helper as runtime code, so design-time migrations read and
        // write the same history table in the "game" schema.
        DbContextOptionsBuilder<GameDataDbContext> options = new DbContextOptionsBuilder<GameDataDbContext>().UseGameData(connectionString);
        return new GameDataDbContext(options.Options);
    }

    /// <summary>
    /// Reads appsettings.Local.json from the repository root (or the current directory when no
    /// solution file is found above it), then from each directory directly beneath it, and finally
    /// the environment variables. Later sources override earlier ones.
    /// </summary>
    private static IConfigurationRoot BuildDesignTimeConfiguration()
    {
        string root = FindRepositoryRoot() ?? Directory.GetCurrentDirectory();

        IConfigurationBuilder builder = new ConfigurationBuilder()
            .SetBasePath(root)
            .AddJsonFile(LocalSettingsFile, optional: true);

        // A project directory under the root is more specific than the root itself, so its file
        // is added after the root's and overrides it.
        foreach (string directory in Directory.EnumerateDirectories(root).Order())
        {
            builder.AddJsonFile(Path.Combine(directory, LocalSettingsFile), optional: true);
        }

        // Added last, so ConnectionStrings__Uma in the environment overrides every settings file.
        return builder.AddEnvironmentVariables().Build();
    }

    private static string? FindRepositoryRoot()
    {
        DirectoryInfo? current = new DirectoryInfo(Directory.GetCurrentDirectory());
        while (current is not null)
        {
            // Either solution format marks the root. The walk stops at the first directory with
            // one, so a nested solution would shadow an outer one.
            if (current.EnumerateFiles("*.slnx").Any() || current.EnumerateFiles("*.sln").Any())
            {
                return current.FullName;
            }

            current = current.Parent;
        }

        // Reached at the filesystem root. The caller then falls back to the current directory.
        return null;
    }
}

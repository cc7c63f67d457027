/*
 * Wires the game-data layer into dependency injection, choosing at registration time between
 * repositories over JSON files and repositories over a database. Either branch checks its store
 * eagerly, so AddUmaData throws before the container is built when files are missing, no
 * connection string is found, or the database holds no characters. Both branches register the same
 * IReadRepository shapes: a plain one per entity, plus support and scenario event repositories
 * under string keys. The services registered after the branch are identical in both modes.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TalriTec.Abstractions;
using TalriTec.Common.Models;
using TalriTec.Data.Repositories;
using TalriTec.Data.Services;
using TalriTec.Data.Support;
using TalriTec.GameData;

namespace TalriTec.Data;

/// <summary>
/// Registers the data-access layer. By default the game data is read from the database through
/// <see cref="GameDataDbContext"/>, with the event repositories filtered by
/// <see cref="EventSource"/>. <c>GameData.Source=Json</c> reads the JSON files in
/// <see cref="DataPaths.DataDirectory"/> instead.
/// </summary>
public static class UmaDataServiceCollectionExtensions
{
    /// <summary>
    /// Only these files are checked before the JSON repositories are registered. The check reports
    /// every missing name at once rather than stopping at the first.
    /// </summary>
    private static readonly string[] RequiredDataFiles =
    [
        "characters.json",
        "character-cards.json",
        "support-cards.json",
        "skills.json",
        "races.json",
        "career-events.json",
        "support-events.json"
    ];

    public static IServiceCollection AddUmaData(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddSingleton<DataPaths>();
        services.AddSingleton<StaticDataFiles>();
        services.AddSingleton<SupportCardArtCatalog>(serviceProvider => new SupportCardArtCatalog(
            serviceProvider.GetRequiredService<DataPaths>().ImagesDirectory));

        // Only the value Json, in any letter case, selects the file store; an unset or any other
        // value falls through to the database store.
        if (string.Equals(configuration["GameData:Source"], "Json", StringComparison.OrdinalIgnoreCase))
            AddJsonStore(services);
        else
            AddPostgresStore(services, configuration);

        // These registrations come after the branch and are the same whichever store was chosen.
        services.AddSingleton<ISkillBaselineSource, JsonSkillBaselineSource>();
        services.AddSingleton<ICharacterService, CharacterService>();
        services.AddSingleton<ISupportService, SupportService>();
        services.AddSingleton<ISkillDiffService, SkillDiffService>();

        // Only the in-process client is registered here.
        services.AddSingleton<IUmaDataClient, InProcessUmaDataClient>();

        return services;
    }

    private static void AddJsonStore(IServiceCollection services)
    {
        // A DataPaths is built directly because no service provider exists yet at registration
        // time. It yields the same path as the registered singleton, since both derive from
        // AppContext.BaseDirectory.
        var dataDirectory = new DataPaths().DataDirectory;
        var missingFiles = RequiredDataFiles
            .Where(fileName => !File.Exists(Path.Combine(dataDirectory, fileName)))
            .ToList();
        if (missingFiles.Count > 0)
        {
            // For example, with races.json and skills.json both absent the message lists
            // "skills.json, races.json", because Where keeps the order of RequiredDataFiles.
            throw new InvalidOperationException(
                $"Missing Uma data file(s) in '{dataDirectory}': {string.Join(", ", missingFiles)}. " +
                "Run the TalriTec.DataExtractor to populate them.");
        }

        // Each call pairs an entity type with its file and the property used as its key; races use
        // a long key, the others in this group an int.
        AddJsonRepository<int, UmaCharacter>(services, "characters.json", character => character.CharId);
        AddJsonRepository<int, UmaCharacterCard>(services, "character-cards.json", card => card.CardId);
        AddJsonRepository<int, UmaSupportCard>(services, "support-cards.json", support => support.SupportId);
        AddJsonRepository<int, UmaSkill>(services, "skills.json", skill => skill.Id);
        AddJsonRepository<long, UmaRace>(services, "races.json", race => race.Id);
        AddJsonRepository<int, UmaScenario>(services, "scenarios.json", scenario => scenario.Id);
        AddJsonRepository<int, UmaSpark>(services, "sparks.json", spark => spark.GroupId);

        // Career events are the unkeyed repository; support and scenario events are registered
        // under their own keys.
        AddJsonRepository<long, UmaCareerEvent>(services, "career-events.json", careerEvent => careerEvent.StoryId);
        // Support and scenario events reuse the UmaCareerEvent type keyed by StoryId, so they are
        // told apart only by the service key used to resolve them.
        AddKeyedJsonRepository(services, "support", "support-events.json");
        AddKeyedJsonRepository(services, "scenario", "scenario-events.json");
    }

    /// <summary>
    /// The connection string is <c>ConnectionStrings:UmaGameData</c> when it is set; otherwise the
    /// one named by <c>Database:Mode</c> (<c>Uma</c>, or <c>UmaLocal</c> for the local mirror).
    /// </summary>
    private static void AddPostgresStore(IServiceCollection services, IConfiguration configuration)
    {
        // The mode key is computed even when UmaGameData is set, because it also names the missing
        // setting in the error message.
        var connectionStringKey = DatabaseMode.ConnectionStringKey(configuration);
        // Example: with UmaGameData set to whitespace and Database:Mode set to LocalMirror, the
        // string under UmaLocal is used; if that is also absent, startup throws.
        var connectionString =
            NullIfBlank(configuration.GetConnectionString("UmaGameData"))
            ?? configuration.GetConnectionString(connectionStringKey)
            ?? throw new InvalidOperationException(
                "ConnectionStrings:" + connectionStringKey + " is not configured. Set it in " +
                "appsettings.Local.json (see appsettings.Local.example.json); for the local " +
                "mirror, start it first with 'docker compose -f docker-compose.db.yml -f " +
                "docker-compose.db.local.yml up -d'. To run off the committed JSON instead, " +
                "with no database at all, set GameData:Source to Json.");

        // Fail fast on a misconfigured connection string or an empty store.
        using (var inspection = new GameDataDbContext(
            new DbContextOptionsBuilder<GameDataDbContext>().UseGameData(connectionString).Options))
        {
            // This query runs now, against a throwaway context that is disposed at the end of the
            // using block. Only the Characters table is probed, so the other tables are not
            // checked.
            if (!inspection.Characters.Any())
                throw new InvalidOperationException("The game-data store holds no dataset. Run the extractor with --write-db against it.");
        }

        // Every repository shares this one singleton factory.
        services.AddDbContextFactory<GameDataDbContext>(
            options => options.UseGameData(connectionString),
            ServiceLifetime.Singleton);

        // Non-event entities pass no EventSource, so BuildDbRepository hands their repositories a
        // null source.
        AddDbRepository<int, UmaCharacter>(services, character => character.CharId);
        AddDbRepository<int, UmaCharacterCard>(services, card => card.CardId);
        AddDbRepository<int, UmaSupportCard>(services, support => support.SupportId);
        AddDbRepository<int, UmaSkill>(services, skill => skill.Id);
        AddDbRepository<long, UmaRace>(services, race => race.Id);
        AddDbRepository<int, UmaScenario>(services, scenario => scenario.Id);
        AddDbRepository<int, UmaSpark>(services, spark => spark.GroupId);

        // Each event repository reads the rows of its own event source.
        AddDbRepository<long, UmaCareerEvent>(services, careerEvent => careerEvent.StoryId, EventSource.Career);
        AddKeyedDbRepository(services, "support", EventSource.Support);
        AddKeyedDbRepository(services, "scenario", EventSource.Scenario);
    }

    /// <summary>Empty or whitespace-only, an unset connection string is absent, not set.</summary>
    private static string? NullIfBlank(string? value) =>
        string.IsNullOrWhiteSpace(value) ? null : value;

    /// <summary>Registers a singleton repository over one JSON file.</summary>
    private static void AddJsonRepository<TKey, TEntity>(
        IServiceCollection services,
        string fileName,
        Func<TEntity, TKey> keySelector) =>
        services.AddSingleton<IReadRepository<TKey, TEntity>>(serviceProvider =>
            ActivatorUtilities.CreateInstance<JsonCollectionRepository<TKey, TEntity>>(
                serviceProvider, fileName, keySelector));

    /// <summary>
    /// The typed lambda parameter gives the selector a natural delegate type, which it needs in
    /// order to pass through CreateInstance's object arguments. The file name and the selector are
    /// supplied directly, and any other constructor parameters come from the provider.
    /// </summary>
    private static void AddKeyedJsonRepository(IServiceCollection services, string key, string fileName) =>
        services.AddKeyedSingleton<IReadRepository<long, UmaCareerEvent>>(
            key,
            (serviceProvider, _) => ActivatorUtilities.CreateInstance<JsonCollectionRepository<long, UmaCareerEvent>>(
                serviceProvider, fileName, (UmaCareerEvent careerEvent) => careerEvent.StoryId));

    /// <summary>Singleton, and resolves the context through the shared <see cref="GameDataDbContext"/> factory.</summary>
    private static void AddDbRepository<TKey, TEntity>(
        IServiceCollection services,
        Func<TEntity, TKey> keySelector,
        EventSource? source = null)
        where TEntity : class =>
        services.AddSingleton<IReadRepository<TKey, TEntity>>(serviceProvider =>
            BuildDbRepository(serviceProvider, keySelector, source));

    /// <summary>
    /// The keyed factory ignores the key argument; the event source captured at registration
    /// decides which rows the repository reads.
    /// </summary>
    private static void AddKeyedDbRepository(IServiceCollection services, string key, EventSource source) =>
        services.AddKeyedSingleton<IReadRepository<long, UmaCareerEvent>>(
            key,
            (serviceProvider, _) => BuildDbRepository(
                serviceProvider, (UmaCareerEvent careerEvent) => careerEvent.StoryId, source));

    /// <summary>
    /// Every database repository is built here from the shared context factory and a logger typed
    /// to its own repository class, so the log category differs per entity.
    /// </summary>
    private static DbCollectionRepository<TKey, TEntity> BuildDbRepository<TKey, TEntity>(
        IServiceProvider serviceProvider,
        Func<TEntity, TKey> keySelector,
        EventSource? source)
        where TEntity : class =>
        new(
            serviceProvider.GetRequiredService<IDbContextFactory<GameDataDbContext>>(),
            keySelector,
            source,
            serviceProvider.GetRequiredService<ILogger<DbCollectionRepository<TKey, TEntity>>>());
}

/*
 * Two read-only repositories load a whole collection on first use and then serve it from memory.
 * One reads an Entity Framework table through a context made by the factory, and the other reads a
 * JSON file in the data directory. Each keeps the rows as a list for GetAll and as a dictionary
 * built with keySelector for GetById, which returns default for an absent key. Loading checks
 * `all`, takes the lock on `gate` and checks again, so concurrent first callers load once and
 * later reads take no lock.
 */
using System.Threading;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using TalriTec.Common;
using TalriTec.GameData;

namespace TalriTec.Data.Repositories;

public sealed class DbCollectionRepository<TKey, TEntity>(
    IDbContextFactory<GameDataDbContext> contextFactory,
    Func<TEntity, TKey> keySelector,
    EventSource? eventSource,
    ILogger<DbCollectionRepository<TKey, TEntity>> logger) : IReadRepository<TKey, TEntity>
    where TEntity : class
{
    private readonly Lock gate = new();
    /// <summary>
    /// Null until a load finishes; it doubles as the loaded flag, which is why it is assigned after
    /// byKey.
    /// </summary>
    private IReadOnlyList<TEntity>? all;
    private Dictionary<TKey, TEntity>? byKey;

    public IReadOnlyList<TEntity> GetAll() { EnsureLoaded(); return all!; }
    public TEntity? GetById(TKey id) { EnsureLoaded(); return byKey!.GetValueOrDefault(id); }

    /// <summary>
    /// Reads the table once, through a short-lived context, keeping only the rows of
    /// <c>eventSource</c> when one is given.
    /// </summary>
    private void EnsureLoaded()
    {
        if (all is not null) return;
        lock (gate)
        {
            // Rechecked under the lock so threads that waited while another thread loaded return
            // without querying again.
            if (all is not null) return;
            using var context = contextFactory.CreateDbContext();
            IQueryable<TEntity> query = context.Set<TEntity>().AsNoTracking();
            // The filter reads the column named "EventSource" through EF.Property, so it runs in
            // the database query; with no eventSource every row loads.
            if (eventSource is { } source)
                query = query.Where(row => EF.Property<EventSource>(row, "EventSource") == source);
            var rows = query.ToList();
            logger.LogDebug("Loaded {Count} {Entity} rows", rows.Count, typeof(TEntity).Name);
            // ToDictionary throws on two rows with the same key, leaving `all` null so the next
            // call tries the load again.
            byKey = rows.ToDictionary(keySelector);
            all = rows;
        }
    }
}

public sealed class JsonCollectionRepository<TKey, TEntity>(
    Support.DataPaths paths,
    string fileName,
    Func<TEntity, TKey> keySelector,
    ILogger<JsonCollectionRepository<TKey, TEntity>> logger) : IReadRepository<TKey, TEntity>
{
    private readonly string filePath = Path.Combine(paths.DataDirectory, fileName);
    private readonly Lock gate = new();
    private IReadOnlyList<TEntity>? all;
    private Dictionary<TKey, TEntity>? byKey;

    public IReadOnlyList<TEntity> GetAll() { EnsureLoaded(); return all!; }

    public TEntity? GetById(TKey id)
    {
        EnsureLoaded();
        return byKey!.GetValueOrDefault(id);
    }

    private void EnsureLoaded()
    {
        if (all is not null) return;
        lock (gate)
        {
            if (all is not null) return;

            // The empty result is cached, so later calls don't look for the file again even if it
            // appears.
            if (!File.Exists(filePath))
            {
                logger.LogWarning("Data file missing: {FilePath}. Run the extractor to populate it.", filePath);
                byKey = new Dictionary<TKey, TEntity>();
                all = [];
                return;
            }

            using var stream = File.OpenRead(filePath);
            // A JSON null literal deserializes to null and becomes an empty list.
            var records = System.Text.Json.JsonSerializer.Deserialize<List<TEntity>>(stream, UmaJson.Options) ?? [];
            byKey = records.ToDictionary(keySelector);
            all = records;
        }
    }
}

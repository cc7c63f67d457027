using Microsoft.Extensions.Logging;
using TalriTec.Abstractions;

namespace TalriTec.Services.Veterans;

/// <summary>
///     The synchronous in-memory mirror of the legacy umas. Populated once from the store, then the
///     authority: reads never touch disk, writes return immediately and are persisted on a debounce
///     timer. Pending changes are also written on an explicit flush and on disposal.
/// </summary>
public sealed class VeteranState : IAsyncDisposable
{
    /// <summary>
    ///     Consecutive failed writes the drain tolerates before it stops; the in-memory state is kept
    ///     and the next change or flush tries again.
    /// </summary>
    private const int WriteAttempts = 3;

    /// <summary>
    ///     Quiet time a change waits out before it is written, so a burst of edits lands as one write.
    /// </summary>
    private static readonly TimeSpan WriteIdleDelay = TimeSpan.FromMilliseconds(400);

    /// <summary>
    ///     Gap between retries after a failed write.
    /// </summary>
    private static readonly TimeSpan WriteRetryDelay = TimeSpan.FromSeconds(2);

    private readonly IVeteranStorage storage;
    private readonly ILogger<VeteranState> logger;
    private readonly SemaphoreSlim writing;
    private readonly List<Veteran> umas;
    private bool loaded;
    private int pendingVersion;
    private int writtenVersion;
    private bool draining;

    public VeteranState(IVeteranStorage storage, ILogger<VeteranState> logger)
    {
        this.storage = storage;
        this.logger = logger;
        writing = new SemaphoreSlim(initialCount: 1, maxCount: 1);
        umas = [];
    }

    /// <summary>
    ///     Whether the umas have come up — a failed load never leaves this set.
    /// </summary>
    public bool IsLoaded => loaded;

    /// <summary>
    ///     Raised after a successful load and after every create, import, update or delete.
    /// </summary>
    public event Action? Changed;

    /// <summary>
    ///     The full collection, most recently created first. Callers treat this as read-only and
    ///     mutate through the methods exclusively so every change gets written.
    /// </summary>
    public IReadOnlyList<Veteran> Umas => umas;

    // Reads and changes take the list's lock: the capture app changes records on the thread pool while its views read them.
    public Veteran? Find(string id)
    {
        lock (umas) return umas.FirstOrDefault(uma => uma.Id == id);
    }

    /// <summary>
    ///     The legacy uma matching this exact build configuration — its card, its white-spark
    ///     identities and its blue/pink counts — regardless of any other difference, or null.
    ///     The comparison is against the caller's sparks as given, so they should be normalized
    ///     before calling this.
    /// </summary>
    public Veteran? FindLineage(int cardId, LegacySparks sparks)
    {
        if (cardId <= 0)
        {
            return null;
        }

        lock (umas) return umas.FirstOrDefault(uma => uma.CardId == cardId && SameSparks(uma.Sparks, sparks));
    }

    private static bool SameSparks(LegacySparks left, LegacySparks right) =>
        left.Blue == right.Blue &&
        left.Pink == right.Pink &&
        left.Whites.Count == right.Whites.Count &&
        Ordered(left.Whites).SequenceEqual(Ordered(right.Whites));

    /// <summary>
    ///     Order-insensitive by group then star, so the comparison does not depend on the order the
    ///     whites were stored in.
    /// </summary>
    private static IEnumerable<LegacyWhiteSpark> Ordered(IReadOnlyList<LegacyWhiteSpark> whites) =>
        whites.OrderBy(white => white.GroupId).ThenBy(white => white.Stars);

    /// <summary>
    ///     Pulls the stored umas into memory exactly once. A store that cannot be read leaves the
    ///     state unloaded.
    /// </summary>
    public async Task EnsureLoadedAsync()
    {
        if (loaded)
        {
            return;
        }

        List<Veteran> stored;
        try
        {
            stored = (await storage.GetAllAsync()).Select(uma => uma.Normalized()).ToList();
        }
        // Any failure leaves the state unloaded; the log line records why.
        catch (Exception exception)
        {
            logger.LogError(exception, "Loading the legacy umas failed; leaving them unloaded.");
            return;
        }

        lock (umas)
        {
            umas.Clear();
            umas.AddRange(stored);
        }
        loaded = true;
        Changed?.Invoke();
    }

    public async Task<string?> CreateAsync()
    {
        if (!loaded)
        {
            return null;
        }

        var created = new Veteran(
            NewUniqueId(),
            0,
            "",
            0,
            VeteranStats.Empty,
            VeteranBuild.Empty,
            VeteranRaceRecord.Empty,
            EmptyDeck(),
            [],
            EmptyParents(),
            DateTimeOffset.UtcNow,
            VeteranOrigin.Manual);
        lock (umas) umas.Insert(0, created);
        MarkChanged();
        await Task.CompletedTask;
        return created.Id;
    }

    /// <summary>
    ///     Creates an uma pre-filled with the chosen card and its sparks. The origin marks it as a
    ///     lineage rather than a free-form creation.
    /// </summary>
    public async Task<string?> CreateLineageAsync(int cardId, LegacySparks sparks)
    {
        if (!loaded)
        {
            return null;
        }

        var created = new Veteran(
            NewUniqueId(),
            cardId,
            "",
            0,
            VeteranStats.Empty,
            VeteranBuild.Empty,
            VeteranRaceRecord.Empty,
            EmptyDeck(),
            [],
            EmptyParents(),
            DateTimeOffset.UtcNow,
            VeteranOrigin.Lineage)
        {
            Sparks = sparks,
        };
        lock (umas) umas.Insert(0, created);
        MarkChanged();
        await Task.CompletedTask;
        return created.Id;
    }

    /// <summary>
    ///     Inserts an existing, complete uma keeping its own id — the local import path. An id already
    ///     present is replaced in place; a new one goes to the top.
    /// </summary>
    public async Task ImportAsync(Veteran imported)
    {
        if (!loaded)
        {
            return;
        }

        var normalized = imported.Normalized() with { ChangedAt = DateTimeOffset.UtcNow };
        lock (umas)
        {
            var existingIndex = umas.FindIndex(uma => uma.Id == normalized.Id);
            if (existingIndex >= 0)
            {
                umas[existingIndex] = normalized;
            }
            else
            {
                umas.Insert(0, normalized);
            }
        }

        MarkChanged();
        await Task.CompletedTask;
    }

    /// <summary>
    ///     Replaces the uma under the edited entry's id wholesale and stamps the change time; an
    ///     unknown id is ignored.
    /// </summary>
    public async Task UpdateAsync(Veteran edited)
    {
        var index = umas.FindIndex(uma => uma.Id == edited.Id);
        if (index < 0)
        {
            return;
        }

        lock (umas) umas[index] = edited with { ChangedAt = DateTimeOffset.UtcNow };
        MarkChanged();
        await Task.CompletedTask;
    }

    /// <summary>
    ///     Removes by id; an unknown id is ignored.
    /// </summary>
    public async Task DeleteAsync(string id)
    {
        int removed;
        lock (umas) removed = umas.RemoveAll(uma => uma.Id == id);
        if (removed == 0)
        {
            return;
        }

        MarkChanged();
        await Task.CompletedTask;
    }

    private static List<VeteranDeckCard> EmptyDeck() =>
        Enumerable.Range(0, Veteran.DeckSlots).Select(_ => new VeteranDeckCard(SupportId: 0, LimitBreak: 0, Borrowed: false)).ToList();

    /// <summary>
    ///     Two unset parent slots; "" is the unset sentinel.
    /// </summary>
    private static List<string> EmptyParents() => Enumerable.Range(0, Veteran.ParentSlots).Select(_ => "").ToList();

    /// <summary>
    ///     A fresh id unused across the whole collection. Collisions are astronomically unlikely;
    ///     the retry loop only guarantees uniqueness.
    /// </summary>
    private string NewUniqueId()
    {
        string candidate;
        do
        {
            candidate = VeteranIdGenerator.Next();
        }
        while (umas.Any(uma => uma.Id == candidate));

        return candidate;
    }

    private void MarkChanged()
    {
        pendingVersion++;
        Changed?.Invoke();
        if (!draining)
        {
            _ = DrainAsync();
        }
    }

    /// <summary>
    ///     The background writer. Waits until changes stop arriving for the idle delay, then writes
    ///     the whole list. A failed write is retried after the retry delay, and after three
    ///     consecutive failures the drain stops, leaving the in-memory state for the next change or
    ///     flush to write.
    /// </summary>
    private async Task DrainAsync()
    {
        draining = true;
        var failures = 0;
        try
        {
            while (writtenVersion != pendingVersion)
            {
                var observed = pendingVersion;
                await Task.Delay(WriteIdleDelay);
                if (pendingVersion != observed)
                {
                    continue;
                }

                if (writtenVersion == pendingVersion)
                {
                    break;
                }

                try
                {
                    await WriteAsync();
                    failures = 0;
                }
                catch (Exception exception)
                {
                    logger.LogError(exception, "Writing the legacy umas failed.");
                    if (++failures >= WriteAttempts)
                    {
                        break;
                    }

                    await Task.Delay(WriteRetryDelay);
                }
            }
        }
        finally
        {
            draining = false;
        }
    }

    /// <summary>
    ///     Writes any pending changes right away.
    /// </summary>
    public async Task FlushAsync()
    {
        if (writtenVersion == pendingVersion)
        {
            return;
        }

        await WriteAsync();
    }

    private async Task WriteAsync()
    {
        await writing.WaitAsync();
        try
        {
            var claimed = pendingVersion;
            if (writtenVersion == claimed)
            {
                return;
            }

            List<Veteran> snapshot;
            lock (umas) snapshot = [.. umas];
            await storage.SaveAllAsync(snapshot);
            writtenVersion = claimed;
        }
        finally
        {
            writing.Release();
        }
    }

    /// <summary>
    ///     Flushes whatever the debounce was still holding so a close inside the delay window cannot
    ///     drop the last edits.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        try
        {
            await FlushAsync();
        }
        catch (Exception exception)
        {
            logger.LogError(exception, "Flushing the legacy umas on teardown failed.");
        }

        writing.Dispose();
    }
}

/*
 * Walks a roster one item at a time; each pick is written through the record callback. Index is
 * the cursor and can equal Items.Count, meaning past the end, where Current is null. Selection is
 * the option position and is reset from the item's saved level on every cursor move. Load only
 * swaps the items, leaving cursor and selection as they were until a move such as ResumeAtHead.
 * HandleKeyAsync maps keys onto the same moves and selections.
 */
namespace TalriTec.Services.Roster;

public sealed class RosterIngestQueue<TItem> where TItem : class
{
    private readonly IReadOnlyList<RosterIngestOption> options;
    /// <summary>
    /// Returns an item's already-logged level, with null meaning not logged. HeadIndex and the
    /// selection sync both read it.
    /// </summary>
    private readonly Func<TItem, int?> savedLevel;
    /// <summary>
    /// Persists the chosen option's level for an item. For an option with no level, such as Skip,
    /// the level is null.
    /// </summary>
    private readonly Func<TItem, int?, Task> record;

    public RosterIngestQueue(
        IReadOnlyList<RosterIngestOption> options,
        Func<TItem, int?> savedLevel,
        Func<TItem, int?, Task> record)
    {
        this.options = options;
        this.savedLevel = savedLevel;
        this.record = record;
    }

    public IReadOnlyList<TItem>? Items { get; private set; }
    public int Index { get; private set; }
    public int Selection { get; private set; }

    public TItem? Current => Items is not null && Index < Items.Count ? Items[Index] : null;

    public void Load(IReadOnlyList<TItem> items) => Items = items;

    public void ResumeAtHead()
    {
        Index = HeadIndex();
        SyncSelection();
    }

    // Reloads a changed roster and re-anchors on the current item.
    public void Rebuild(IReadOnlyList<TItem> newItems, IReadOnlyList<TItem> fullOrder)
    {
        // The anchor is captured before Items is replaced, because Current reads from Items.
        var anchor = Current;
        Items = newItems;
        Index = anchor is null ? HeadIndex() : PositionFrom(anchor, fullOrder);
        SyncSelection();
    }

    public async Task SetSelectionAsync(int position)
    {
        // Out-of-range positions are clamped, so moving past either end records the edge option
        // again. Past the end, the selection changes but nothing is recorded.
        Selection = Math.Clamp(position, 0, options.Count - 1);
        if (Current is { } item)
        {
            await record(item, options[Selection].Level);
        }
    }

    public Task MoveSelectionAsync(int delta) => SetSelectionAsync(Selection + delta);

    public async Task SelectAndAdvanceAsync(int position)
    {
        await SetSelectionAsync(position);
        // The choice is recorded before advancing, so it lands on the item it was made for.
        Advance();
    }

    public void Advance()
    {
        // The cursor can step onto Items.Count, the past-end position, where Selection syncs to 0.
        if (Items is not null && Index < Items.Count)
        {
            Index++;
            SyncSelection();
        }
    }

    public void GoBack()
    {
        if (Index > 0)
        {
            Index--;
            SyncSelection();
        }
    }

    public void JumpTo(int target)
    {
        // With no items this does nothing and leaves Index unchanged.
        if (Items is null || Items.Count == 0)
        {
            return;
        }

        Index = Math.Clamp(target, 0, Items.Count - 1);
        SyncSelection();
    }

    // Re-walks from the first item.
    public void Restart() => GoToStart();

    public void GoToStart()
    {
        Index = 0;
        SyncSelection();
    }

    public void GoToHead()
    {
        Index = HeadIndex();
        SyncSelection();
    }

    public void GoToEnd()
    {
        // This moves to the last item, not to the past-end position.
        if (Items is not null && Items.Count > 0)
        {
            Index = Items.Count - 1;
            SyncSelection();
        }
    }

    public async Task HandleKeyAsync(string key, bool repeat)
    {
        // Held-key repeats are ignored, so one press gives one action.
        if (repeat)
        {
            return;
        }

        switch (key)
        {
            case "ArrowLeft":
                await MoveSelectionAsync(-1);
                break;
            case "ArrowRight":
                await MoveSelectionAsync(1);
                break;
            case " " or "Enter":
                Advance();
                break;
            case "Backspace":
                GoBack();
                break;
            default:
                // A digit picks that option position directly when it is in range. With six
                // options, '0'–'5' work and '6'–'9' are ignored.
                if (key.Length == 1 && key[0] >= '0' && key[0] - '0' < options.Count)
                {
                    await SetSelectionAsync(key[0] - '0');
                }

                break;
        }
    }

    // One past the last already-logged item: the walk resumes there on load,
    // so the queue continues from wherever you stopped.
    private int HeadIndex()
    {
        if (Items is null)
        {
            return 0;
        }

        // Gaps before the last logged item are skipped. With logged items at 0 and 3 of 5, the
        // head is 4. With none logged it is 0, and with all logged it is Count.
        var lastLogged = -1;
        for (var index = 0; index < Items.Count; index++)
        {
            if (savedLevel(Items[index]) is not null)
            {
                lastLogged = index;
            }
        }

        return Math.Min(lastLogged + 1, Items.Count);
    }

    private void SyncSelection() => Selection = IndexForLevel(Current is { } item ? savedLevel(item) : null);

    /// <summary>
    /// A level that no option carries falls back to position 0.
    /// </summary>
    private int IndexForLevel(int? level)
    {
        if (level is null)
        {
            return 0;
        }

        for (var index = 0; index < options.Count; index++)
        {
            if (options[index].Level == level)
            {
                return index;
            }
        }

        return 0;
    }

    // Where `anchor` sits in `items`, falling back to continuing from its place in
    // the full roster order when no longer in the filtered list.
    private int PositionFrom(TItem anchor, IReadOnlyList<TItem> fullOrder)
    {
        // Items are keyed by their own Equals and GetHashCode. A duplicate keeps its last index.
        var indexByItem = new Dictionary<TItem, int>();
        for (var index = 0; index < Items!.Count; index++)
        {
            indexByItem[Items[index]] = index;
        }

        // If the anchor is not in fullOrder, the scan below starts from the first item in the full
        // order.
        var anchorOrder = 0;
        for (var index = 0; index < fullOrder.Count; index++)
        {
            if (Equals(fullOrder[index], anchor))
            {
                anchorOrder = index;
                break;
            }
        }

        // This returns the first item, at or after the anchor in the full order, that is still in
        // Items. If none is, the cursor lands past the end.
        for (var index = anchorOrder; index < fullOrder.Count; index++)
        {
            if (indexByItem.TryGetValue(fullOrder[index], out var position))
            {
                return position;
            }
        }

        return Items.Count;
    }
}

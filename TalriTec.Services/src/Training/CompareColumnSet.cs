/*
 * Holds the cards being compared, at most seven of them, each tagged with a column id taken from a
 * counter. That counter only grows until ApplyEntries resets it, so ids stay stable through
 * removals and reorders. Settings for conditional uniques live in a separate map keyed by column
 * id. EnsureUniqueConfig creates an entry lazily, and Remove, Replace, Clear and ApplyEntries drop
 * entries. TargetColumnId marks at most one column. ApplyEntries rebuilds the whole set from deck
 * entries, and CurrentEntries exports support id and limit break back out.
 */
using TalriTec.Abstractions;
using TalriTec.Common.Models;

namespace TalriTec.Services.Training;

/// <summary>View-agnostic selection and per-card configuration behind the support-card compare view.</summary>
public sealed class CompareColumnSet
{
    private const int MaxColumns = 7;

    private readonly List<CompareCardModel> columns = new();
    private readonly Dictionary<int, Dictionary<int, int>> uniqueConfig = new();
    /// <summary>
    /// Clear does not reset this counter, so ids keep rising across clears until ApplyEntries sets
    /// it back to 0.
    /// </summary>
    private int nextColumnId;

    public IReadOnlyList<CompareCardModel> Columns => columns;
    public int Count => columns.Count;
    public bool Full => columns.Count >= MaxColumns;
    public int? TargetColumnId { get; private set; }
    /// <summary>
    /// A new set is built on every read, and duplicate support ids collapse into one.
    /// </summary>
    public IReadOnlyCollection<int> AddedSupportIds => columns.Select(column => column.Card.SupportId).ToHashSet();
    public CompareCardModel? Find(int? columnId) => columnId is { } id ? columns.FirstOrDefault(column => column.ColumnId == id) : null;

    /// <summary>
    /// Only the outer dictionary is copied on each read; the inner dictionaries are the same
    /// instances that EnsureUniqueConfig and SetUniqueValue modify.
    /// </summary>
    public IReadOnlyDictionary<int, IReadOnlyDictionary<int, int>> UniqueConfigView
        => uniqueConfig.ToDictionary(pair => pair.Key, pair => (IReadOnlyDictionary<int, int>)pair.Value);

    public List<DeckCardEntry> CurrentEntries()
        => columns.Select(column => new DeckCardEntry(column.Card.SupportId, column.LimitBreak)).ToList();

    /// <summary>
    /// Ids restart at 0, and an entry whose support id resolves to null is skipped without using up
    /// an id. Input beyond seven columns is dropped, and limit breaks are clamped to 0..4, so 6
    /// becomes 4 and -1 becomes 0.
    /// </summary>
    public void ApplyEntries(IReadOnlyList<DeckCardEntry> entries, Func<int, UmaSupportCard?> resolve)
    {
        columns.Clear();
        nextColumnId = 0;
        TargetColumnId = null;
        uniqueConfig.Clear();
        foreach (var entry in entries)
        {
            if (columns.Count >= MaxColumns)
                break;
            if (resolve(entry.SupportId) is { } card)
                columns.Add(new CompareCardModel(nextColumnId++, card, Math.Clamp(entry.LimitBreak, 0, 4)));
        }
    }

    /// <summary>Adds a card at full (MLB); false when the columns are already full.</summary>
    public bool Add(UmaSupportCard card)
    {
        if (Full)
            return false;
        columns.Add(new CompareCardModel(nextColumnId++, card, 4));
        return true;
    }

    /// <summary>Swaps the card behind an existing column, keeping its place and configuration.</summary>
    public void Replace(int columnId, UmaSupportCard card)
    {
        var index = columns.FindIndex(column => column.ColumnId == columnId);
        if (index < 0)
            return;
        // The with expression keeps the column's id and limit break. The unique config is
        // discarded because its keys are indices into the previous card's unique list; the next
        // EnsureUniqueConfig call seeds it again.
        columns[index] = columns[index] with { Card = card };
        uniqueConfig.Remove(columnId);
    }

    public bool Remove(int columnId)
    {
        var index = columns.FindIndex(column => column.ColumnId == columnId);
        if (index < 0)
            return false;
        columns.RemoveAt(index);
        // Removing the targeted column also clears the target.
        if (TargetColumnId == columnId)
            TargetColumnId = null;
        uniqueConfig.Remove(columnId);
        return true;
    }

    /// <summary>
    /// Passing the current target clears it. Passing any other id selects that id without checking
    /// whether such a column exists.
    /// </summary>
    public void ToggleTarget(int columnId)
        => TargetColumnId = TargetColumnId == columnId ? null : columnId;

    public bool SetLimitBreak(int columnId, int limitBreak)
    {
        var index = columns.FindIndex(column => column.ColumnId == columnId);
        if (index < 0)
            return false;
        // The level is stored as given and the column's unique config is kept.
        columns[index] = columns[index] with { LimitBreak = limitBreak };
        return true;
    }

    public void SetAllLimitBreaks(int level)
    {
        for (var i = 0; i < columns.Count; i++)
            columns[i] = columns[i] with { LimitBreak = level };
    }

    /// <summary>Moves the dragged column onto the dropped-on slot, shifting the rest in between.</summary>
    public bool Reorder(int sourceColumnId, int targetColumnId)
    {
        var source = columns.FindIndex(column => column.ColumnId == sourceColumnId);
        if (source < 0)
            return false;
        var moved = columns[source];
        // Removal comes first, so a later slot's index is one past where its column now stands;
        // the card lands in that slot and shifts the ones between it left.
        columns.RemoveAt(source);
        var destination = columns.FindIndex(column => column.ColumnId == targetColumnId);
        if (destination < 0)
        {
            // If the target is not found, the card goes back to its old index, so the order is
            // unchanged and false is returned.
            columns.Insert(source, moved);
            return false;
        }
        // With [A,B,C,D], dragging A onto C removes A to leave [B,C,D]; C sits at 1, which is >=
        // 0, so A goes in at 2, giving [B,C,A,D]. Dragging D onto B removes D to leave [A,B,C]; B
        // sits at 1, which is < 3, giving [A,D,B,C].
        columns.Insert(destination >= source ? destination + 1 : destination, moved);
        return true;
    }

    public void Clear()
    {
        columns.Clear();
        TargetColumnId = null;
        uniqueConfig.Clear();
    }

    /// <summary>Conditional uniques are seeded at their optimum the first time a column needs the config.</summary>
    public Dictionary<int, int> EnsureUniqueConfig(int columnId)
    {
        // Keys are indices into the card's UniqueEffects, and only conditional ones are seeded. If
        // no column has this id, an empty config is still stored under it.
        if (!uniqueConfig.TryGetValue(columnId, out var config))
        {
            config = new Dictionary<int, int>();
            var column = Find(columnId);
            if (column is not null)
            {
                for (var index = 0; index < column.Card.UniqueEffects.Count; index++)
                {
                    var effect = column.Card.UniqueEffects[index];
                    if (effect.IsConditional)
                        config[index] = SupportUniqueEffects.SpecFor(effect).Optimal;
                }
            }
            uniqueConfig[columnId] = config;
        }
        return config;
    }

    /// <summary>
    /// Seeding first means the other conditional uniques on the card keep their optimum instead of
    /// being absent from the config.
    /// </summary>
    public void SetUniqueValue(int columnId, int effectIndex, int value)
        => EnsureUniqueConfig(columnId)[effectIndex] = value;
}

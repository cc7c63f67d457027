using TalriTec.Abstractions;
using TalriTec.Common.Models;

namespace TalriTec.Services.Veterans;

/// <summary>The lineage of a Veteran: its two parents with their own parents one row deeper. It answers two questions.
/// What does this Veteran bring with it? And how far up do you have to go before you are calling in outsiders?</summary>
public static class Lineage
{
    /// <summary>One row per parent reference. A reference that resolves to no distinct, recorded Veteran still yields a
    /// row, with no parent and two empty grandparent slots.</summary>
    public static IReadOnlyList<LineageBranch> Of(Veteran uma, IReadOnlyDictionary<string, Veteran> records, IReadOnlyDictionary<int, UmaCharacterCardSummary> cards) => [.. uma.ParentIds.Select(parentId => Branch(uma.Id, parentId, records, cards))];

    /// <summary>Every parent and grandparent in the lineage, with their blue and pink stars summed per spark.</summary>
    public static LineageTotals Totals(Veteran uma, IReadOnlyDictionary<string, Veteran> records, IReadOnlyDictionary<int, UmaCharacterCardSummary> cards)
    {
        // Prepend puts each parent ahead of its own grandparents. OfType then drops the null
        // slots, so unresolved references and empty branches add nothing to the totals.
        List<LineageMember> members = [.. Of(uma, records, cards).SelectMany(branch => branch.Grandparents.Prepend(branch.Parent)).OfType<LineageMember>()];

        return new LineageTotals(
            Sum([.. members.Select(member => member.Sparks.Blue)], LegacySparks.BlueKeys),
            Sum([.. members.Select(member => member.Sparks.Pink)], LegacySparks.PinkKeys));
    }

    /// <summary>What one parent contributes: its own stars plus its parents' stars, summed.</summary>
    public static LineageTotals Contribution(Veteran record, IReadOnlyDictionary<string, Veteran> records)
    {
        IReadOnlyList<Veteran> line = Line(record, records);

        return new LineageTotals(
            Sum([.. line.Select(member => member.Sparks.Blue)], LegacySparks.BlueKeys),
            Sum([.. line.Select(member => member.Sparks.Pink)], LegacySparks.PinkKeys));
    }

    /// <summary>The parent in full: the Veteran itself, then its parents one row deeper.</summary>
    public static IReadOnlyList<Veteran> Line(Veteran record, IReadOnlyDictionary<string, Veteran> records)
    {
        List<Veteran> line = [];
        // Blank, unknown and self-referencing parent IDs are dropped rather than kept as gaps, so
        // the list holds the record itself first and then zero to all of its resolvable parents.
        line.AddRange(record.ParentIds.Select(parentId => string.IsNullOrEmpty(parentId) ? null : records.GetValueOrDefault(parentId)).OfType<Veteran>().Where(parent => parent.Id != record.Id).Prepend(record));

        return line;
    }

    /// <summary>The owner and everything it inherited from. This walks depth first and visits each ID once, so a
    /// loop in the records ends at the first repeat.</summary>
    public static IReadOnlySet<string> Ancestors(string id, IReadOnlyDictionary<string, Veteran> records)
    {
        HashSet<string> found = new(StringComparer.Ordinal);
        // The starting ID is always added to the result, so a Veteran counts as its own ancestor.
        // Linkable relies on this to bar the owner itself.
        Stack<string> stack = new(new[] { id });

        while (stack.TryPop(out string? current))
        {
            if (string.IsNullOrEmpty(current))
            {
                continue;
            }

            // A repeated ID is skipped before expanding, so a loop or a shared grandparent is
            // walked only once.
            if (!found.Add(current))
            {
                continue;
            }

            // An ID with no record stays in the result but contributes no further parents.
            if (!records.TryGetValue(current, out Veteran? record))
            {
                continue;
            }

            foreach (string parent in record.ParentIds)
            {
                stack.Push(parent);
            }
        }

        return found;
    }

    /// <summary>The owner and everyone that inherits from it.</summary>
    public static IReadOnlySet<string> Descendants(string id, IReadOnlyDictionary<string, Veteran> records)
    {
        // This repeats full scans until a pass adds nothing, so descendants are found whatever
        // order the dictionary yields them in. For a chain A <- B <- C where C is scanned before
        // B, pass one adds B, pass two adds C, and pass three ends the loop.
        HashSet<string> found = new(StringComparer.Ordinal) { id };
        bool grew = true;

        while (grew)
        {
            grew = false;

            foreach (Veteran record in records.Values)
            {
                // ParentIds is matched against found with the set's ordinal comparer.
                if (found.Contains(record.Id) || !record.ParentIds.Any(found.Contains))
                {
                    continue;
                }

                found.Add(record.Id);
                grew = true;
            }
        }

        return found;
    }

    /// <summary>The Veterans that may stand as that Veteran's parent: anything but itself, its own ancestors and its
    /// descendants, since linking any of them would be a loop.</summary>
    public static IReadOnlyList<Veteran> Linkable(string ownerId, IReadOnlyDictionary<string, Veteran> records)
    {
        // Both sets contain the owner, so the owner is barred whichever one adds it.
        HashSet<string> barred = new(Ancestors(ownerId, records), StringComparer.Ordinal);
        barred.UnionWith(Descendants(ownerId, records));

        List<Veteran> candidates = [];
        candidates.AddRange(records.Values.Where(record => !barred.Contains(record.Id)));

        return candidates;
    }

    /// <summary>How many Veterans already name a record as a parent. Zero means deleting it costs nothing.</summary>
    public static int ReferrerCount(string id, IEnumerable<Veteran> records)
    {
        // Returning early keeps blank parent slots from counting as references to an empty ID.
        if (string.IsNullOrEmpty(id))
        {
            return 0;
        }

        return records.Count(record => record.ParentIds.Contains(id));
    }

    private static LineageBranch Branch(string ownId, string parentId, IReadOnlyDictionary<string, Veteran> records, IReadOnlyDictionary<int, UmaCharacterCardSummary> cards)
    {
        LineageMember? parent = Resolve(ownId, parentId, records, cards);

        if (parent is null)
        {
            return new LineageBranch(null, EmptyGrandparents());
        }

        // The indexer cannot miss here, because Resolve returned non-null only after finding
        // parentId in records.
        Veteran parentRecord = records[parentId];
        List<LineageMember> grandparents = [];
        grandparents.AddRange(parentRecord.ParentIds.Select(id => Resolve(ownId, id, records, cards)!));

        return new LineageBranch(parent, [.. grandparents]);
    }

    /// <summary>A parent reference after cycle suppression: anything that is not a distinct, recorded Veteran reads
    /// as no reference at all, empty, pointing at nothing, or pointing back at the Veteran that owns the lineage.</summary>
    private static LineageMember? Resolve(string ownId, string id, IReadOnlyDictionary<string, Veteran> records, IReadOnlyDictionary<int, UmaCharacterCardSummary> cards)
    {
        // Comparing with == is ordinal, matching the ordinal comparers used elsewhere.
        if (string.IsNullOrEmpty(id) || id == ownId || !records.TryGetValue(id, out Veteran? record))
        {
            return null;
        }

        return new LineageMember(record.Id, record.CardId, Label(record, cards), record.IsIncomplete, record.Sparks);
    }

    /// <summary>Adds per-spark totals across a lineage, one per distinct set key, highest total first and ties in the
    /// order of the given keys. A key nothing in the lineage carries never appears.</summary>
    private static IReadOnlyList<LineageTotal> Sum(IEnumerable<LegacySpark> sparks, IReadOnlyList<string> keys)
    {
        // ToDictionary throws if keys repeats a key, so keys must be distinct.
        Dictionary<string, int> order = keys.Select((key, index) => (Key: key, Index: index)).ToDictionary(entry => entry.Key, entry => entry.Index, StringComparer.Ordinal);

        List<LineageTotal> ordered = [.. sparks
            .Where(spark => spark.IsSet && spark.Stars > 0)
            .GroupBy(spark => spark.Key, StringComparer.Ordinal)
            .Select(group => new LineageTotal(group.Key, group.Sum(spark => spark.Stars)))
            .OrderByDescending(total => total.Stars)
            .ThenBy(total => order.GetValueOrDefault(total.Key, keys.Count))];

        return ordered;
    }

    /// <summary>A parent's written name, else the name the game gave its card, else, when it recognises neither,
    /// its internal Veteran ID.</summary>
    public static string Label(Veteran record, IReadOnlyDictionary<int, UmaCharacterCardSummary> cards)
    {
        if (!string.IsNullOrWhiteSpace(record.Nickname))
        {
            return record.Nickname;
        }

        // A record with no nickname and an unknown or unnamed card falls back to its ID, so the
        // label is never empty unless the ID itself is.
        return cards.GetValueOrDefault(record.CardId)?.Name is { Length: > 0 } name ? name : record.Id;
    }

    private static IReadOnlyList<LineageMember> EmptyGrandparents()
    {
        List<LineageMember> empty = [];
        // Two null slots give an unresolved parent's row the same shape as a resolved one.
        empty.AddRange(Enumerable.Range(0, Veteran.ParentSlots).Select(_ => (LineageMember)null!));

        return empty;
    }
}

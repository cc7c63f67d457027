using TalriTec.Common.Models;

namespace TalriTec.Services.CareerEvents;

/// <summary>
/// Collapses the game's "All Stats" encoding — five identical stat
/// effects covering every stat at the same value — into one display row.
/// </summary>
public static class EventStatDisplays
{
    private static readonly EventEffectKind[] AllStatKinds =
        [EventEffectKind.Speed, EventEffectKind.Stamina, EventEffectKind.Power,
         EventEffectKind.Guts, EventEffectKind.Wit];

    public static List<EventStatDisplay> GroupFrom(IReadOnlyList<UmaEventEffect> effects)
    {
        var groups = new List<EventStatDisplay>();
        var index = 0;
        while (index < effects.Count)
        {
            if (IsStatGroup(effects, index))
            {
                // Kind is fixed to Speed because the group starts with it and every member has
                // the same value.
                groups.Add(new EventStatDisplay(true, EventEffectKind.Speed,
                    effects[index].Value, effects[index].ValueText));
                // Skips all five consumed effects. Anything after the group is scanned again from
                // there.
                index += AllStatKinds.Length;
            }
            else
            {
                groups.Add(new EventStatDisplay(false, effects[index].Kind,
                    effects[index].Value, effects[index].ValueText));
                index++;
            }
        }

        return groups;
    }

    private static bool IsStatGroup(IReadOnlyList<UmaEventEffect> effects, int index)
    {
        // Fewer than five effects left cannot form a group, which also keeps the indexer in range.
        if (index + AllStatKinds.Length > effects.Count)
            return false;

        var value = effects[index].Value;
        for (var offset = 0; offset < AllStatKinds.Length; offset++)
        {
            // Order matters: the five kinds must appear exactly as in AllStatKinds. A reordered or
            // partial run stays as separate rows.
            if (effects[index + offset].Kind != AllStatKinds[offset]
                || effects[index + offset].Value != value)
                return false;
        }

        return true;
    }
}

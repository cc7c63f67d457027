/*
 * Gathers each hint skill and event skill granted by a set of support cards, along with the
 * distinct cards that grant it. From walks the cards in order and calls Credit for every skill id.
 * Credit registers a skill the first time it appears and adds cards to it. Build then emits the
 * grants in first-seen order. FromSlots flattens every slot's options before calling From.
 */
using TalriTec.Common.Models;

namespace TalriTec.Services.Deck;

public record StatTypeOption(int TypeId, string Name, IReadOnlyList<int> CommonValues);

public record DeckPreset(string Name, IReadOnlyList<int> SupportIds);

public record DeckSkillGrant(int SkillId, IReadOnlyList<UmaSupportCard> Cards);

public record DeckShareSkillOption(int SkillId, string Name, int CardCount);

public record DeckSkillPool(IReadOnlyList<DeckSkillGrant> HintSkills, IReadOnlyList<DeckSkillGrant> EventSkills)
{
    public static readonly DeckSkillPool Empty = new(Array.Empty<DeckSkillGrant>(), Array.Empty<DeckSkillGrant>());

    public static DeckSkillPool From(IEnumerable<UmaSupportCard> cards)
    {
        var hintSources = new Dictionary<int, List<UmaSupportCard>>();
        // Keeps skill ids in first-seen order, so the output follows card order rather than
        // dictionary enumeration order.
        var hintFirstSeen = new List<int>();
        var eventSources = new Dictionary<int, List<UmaSupportCard>>();
        var eventFirstSeen = new List<int>();

        foreach (var card in cards)
        {
            foreach (var skillId in card.HintSkills)
                Credit(hintSources, hintFirstSeen, skillId, card);
            foreach (var skillId in card.EventSkills)
                Credit(eventSources, eventFirstSeen, skillId, card);
        }

        return new DeckSkillPool(Build(hintSources, hintFirstSeen), Build(eventSources, eventFirstSeen));
    }

    public static DeckSkillPool FromSlots(IEnumerable<DeckSlotState> slots)
        => From(slots.SelectMany(slot => slot.Options));

    private static void Credit(Dictionary<int, List<UmaSupportCard>> sources, List<int> order, int skillId, UmaSupportCard card)
    {
        if (!sources.TryGetValue(skillId, out var contributors))
        {
            contributors = [];
            sources[skillId] = contributors;
            order.Add(skillId);
        }
        // Duplicates are judged by SupportId: if two cards with SupportId 7 both hint skill 12,
        // only the first one seen is kept.
        if (!contributors.Any(existing => existing.SupportId == card.SupportId))
            contributors.Add(card);
    }

    private static List<DeckSkillGrant> Build(Dictionary<int, List<UmaSupportCard>> sources, List<int> order)
        => order.Select(skillId => new DeckSkillGrant(skillId, sources[skillId])).ToList();
}

using TalriTec.Common.Models;

namespace TalriTec.Services.CareerEvents;

/// <summary>
/// Resolves an <see cref="AutoRunSelection"/> into the ordered event pool a run walks. Pure catalog
/// shaping: choice text, skill grants, and the skill-pick detection are all read off
/// <see cref="UmaCareerEvent"/> records that already carry them, so the pool builds with no I/O.
/// </summary>
public static class AutoRunPlanner
{
    /// <summary>
    /// Builds the pool for <paramref name="selection"/> from the event collections and owner
    /// lookups: only the chosen uma, supports, and scenario contribute, in a stable order. A pick
    /// naming an owner absent from its lookup is skipped, never an error.
    /// </summary>
    public static List<AutoRunEvent> Build(
        AutoRunSelection selection,
        IReadOnlyList<UmaCareerEvent> careerEvents,
        IReadOnlyList<UmaCareerEvent> supportEvents,
        IReadOnlyList<UmaCareerEvent> scenarioEvents,
        IReadOnlyDictionary<int, UmaCharacterCardSummary> cardsById,
        IReadOnlyDictionary<int, UmaSupportCardSummary> supportsById,
        IReadOnlyDictionary<int, string> scenarioNames)
    {
        var pool = new List<AutoRunEvent>();

        if (selection.CardId is { } cardId && cardsById.TryGetValue(cardId, out var card))
        {
            // An event with no CardId belongs to every card of the character; one with a CardId
            // only to that card.
            var owned = careerEvents.Where(careerEvent =>
                careerEvent.CharId == card.CharId
                && (careerEvent.CardId is not { } eventCardId || eventCardId == cardId));
            pool.AddRange(owned.Select(careerEvent => Describe(careerEvent,
                new EventSearchRow(careerEvent, EventOwnerKind.Uma, card.Name,
                    Title(careerEvent.CardId, card.Title), cardId))));
        }

        // A support id listed twice adds its events twice.
        foreach (var supportId in selection.SupportIds)
        {
            if (!supportsById.TryGetValue(supportId, out var support))
            {
                continue;
            }

            // Events without a SupportId are shared by every support of the same character; an
            // event carrying another support's id is excluded.
            var owned = supportEvents.Where(supportEvent =>
                supportEvent.SupportId == supportId
                || supportEvent.SupportId is null && supportEvent.CharId == support.CharId);
            pool.AddRange(owned.Select(supportEvent => Describe(supportEvent,
                new EventSearchRow(supportEvent, EventOwnerKind.Support, support.CharName,
                    Title(supportEvent.SupportId, support.Title), supportId) { OwnerType = support.Type })));
        }

        if (selection.ScenarioId is { } scenarioId)
        {
            // An unknown scenario id still contributes its events under a fallback name, unlike
            // unknown cards or supports, which are skipped.
            var scenarioName = scenarioNames.TryGetValue(scenarioId, out var name)
                ? name
                : $"Scenario #{scenarioId}";
            var owned = scenarioEvents.Where(scenarioEvent => scenarioEvent.ScenarioId == scenarioId);
            pool.AddRange(owned.Select(scenarioEvent => Describe(scenarioEvent,
                new EventSearchRow(scenarioEvent, EventOwnerKind.Scenario, scenarioName, null, scenarioId))));
        }

        // The order is owner kind, owner id, section, event order, then name ignoring case, so the
        // same selection always yields the same sequence. A missing OwnerId sorts as 0.
        return pool
            .OrderBy(pooledEvent => pooledEvent.Row.OwnerKind)
            .ThenBy(pooledEvent => pooledEvent.Row.OwnerId ?? 0)
            .ThenBy(pooledEvent => pooledEvent.Row.Event.Section)
            .ThenBy(pooledEvent => pooledEvent.Row.Event.Order)
            .ThenBy(pooledEvent => pooledEvent.Row.Event.Name, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    /// <summary>
    /// The distinct skill ids every event in the pool could ever grant.
    /// </summary>
    public static List<int> DistinctSkillIds(IEnumerable<AutoRunEvent> events) =>
        events.SelectMany(pooledEvent => pooledEvent.Choices)
            .SelectMany(choice => choice.Skills)
            .Select(skill => skill.SkillId ?? 0)
            .Where(skillId => skillId != 0)
            .Distinct()
            .ToList();

    /// <summary>The distinct-skill count for <paramref name="events"/>; <c>Count</c> of <see cref="DistinctSkillIds"/>.</summary>
    public static int DistinctSkillCount(IEnumerable<AutoRunEvent> events) =>
        DistinctSkillIds(events).Count;

    private static AutoRunEvent Describe(UmaCareerEvent careerEvent, EventSearchRow row)
    {
        // Each option keeps its catalog ordinal, so choices map back to the option the run shows.
        var choices = careerEvent.Choices
            .Select(choice => new AutoRunChoice(choice.Ordinal, SkillsOf(choice)))
            .ToList();
        return new AutoRunEvent(row, choices, IsSkillChoice(choices));
    }

    /// <summary>The effects that grant a skill, ordered by their first appearance on the choice.</summary>
    private static List<UmaEventEffect> SkillsOf(UmaEventChoice choice) =>
        choice.Outcomes.SelectMany(outcome => outcome.Effects)
            .Where(effect => effect.SkillId is not null)
            .GroupBy(effect => effect.SkillId!.Value)
            .Select(group => group.First())
            .ToList();

    /// <summary>
    /// A skill pick, detected from the catalog: two or more options and at least one grants a skill,
    /// but not every option grants the <b>same</b> set. Options that all name the same skills are a
    /// plain competing reward rather than a pick between skills.
    /// </summary>
    private static bool IsSkillChoice(IReadOnlyList<AutoRunChoice> choices)
    {
        if (choices.Count < 2 || choices.All(choice => choice.Skills.Count == 0))
        {
            return false;
        }

        // SkillId is non-null here because SkillsOf keeps only effects whose SkillId is set.
        // Options granting nothing become empty sets, so {} against {101} still counts as a pick.
        var granted = choices.Select(choice => choice.Skills.Select(skill => skill.SkillId!.Value).ToHashSet())
            .ToList();
        // Compares every option's skill set against the first; any mismatch makes it a pick.
        // Example: options granting {101} and {102} count, but {101} and {101} do not, and neither
        // do {101, 102} and {102, 101}.
        return granted.Any(skills => !skills.SetEquals(granted[0]));
    }

    private static string? Title(int? ownerId, string title) => ownerId is not null && title.Length > 0
        ? title
        : null;
}

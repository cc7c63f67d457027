/*
 * Turns the character, support and scenario event lists into one list of search rows, each naming
 * the event's owner. Build creates the id and character lookups once and passes them to UmaRow,
 * SupportRow and ScenarioRow. It then sorts the combined rows by event name, ignoring case.
 * Matches then tests a single row against the user's free text.
 */
using TalriTec.Common.Models;

namespace TalriTec.Services.CareerEvents;

/// <summary>
/// Builds the event search index: owner resolution (card / support / scenario name)
/// plus free-text filtering.
/// </summary>
public static class EventSearchIndex
{
    public static List<EventSearchRow> Build(
        IReadOnlyList<UmaCareerEvent> careerEvents, IReadOnlyList<UmaCareerEvent> supportEvents,
        IReadOnlyList<UmaCareerEvent> scenarioEvents, IReadOnlyList<UmaCharacterCardSummary> cards,
        IReadOnlyList<UmaSupportCardSummary> supports, IReadOnlyList<UmaScenario> scenarios)
    {
        // Card, support and scenario ids must each be unique, since ToDictionary throws on a
        // repeated key.
        var cardsById = cards.ToDictionary(card => card.CardId);
        var supportsById = supports.ToDictionary(support => support.SupportId);
        // Fallback owners: one card / support per character, in case an event's explicit
        // id doesn't resolve (or is absent).
        var cardByChar = cards.GroupBy(card => card.CharId).ToDictionary(group => group.Key,
            group => group.OrderBy(card => card.CardId).First());
        // Each character's fallback is the card with the lowest id. For example, support ids 30012
        // and 30005 for the same character resolve to 30005.
        var supportByChar = supports.GroupBy(support => support.CharId).ToDictionary(group => group.Key,
            group => group.OrderBy(support => support.SupportId).First());
        var scenarioNames = scenarios.ToDictionary(scenario => scenario.Id, scenario => scenario.Name);

        // OrderBy is a stable sort, so rows with equal names keep the order character events, then
        // support events, then scenario events.
        return [.. careerEvents.Select(careerEvent => UmaRow(careerEvent, cardsById, cardByChar))
            .Concat(supportEvents.Select(supportEvent => SupportRow(supportEvent, supportsById, supportByChar)))
            .Concat(scenarioEvents.Select(scenarioEvent => ScenarioRow(scenarioEvent, scenarioNames)))
            .OrderBy(row => row.Event.Name, StringComparer.OrdinalIgnoreCase)];
    }

    public static bool Matches(EventSearchRow row, string? search)
    {
        if (string.IsNullOrWhiteSpace(search))
            return true;

        // Trimming lets a search of "  speed " match "Speed". A null or blank search matches every
        // row.
        var needle = search.Trim();
        return row.Event.Name.Contains(needle, StringComparison.OrdinalIgnoreCase)
            || row.OwnerName.Contains(needle, StringComparison.OrdinalIgnoreCase)
            || (row.OwnerTitle?.Contains(needle, StringComparison.OrdinalIgnoreCase) ?? false);
    }

    private static EventSearchRow UmaRow(UmaCareerEvent careerEvent,
        IReadOnlyDictionary<int, UmaCharacterCardSummary> cardsById, IReadOnlyDictionary<int, UmaCharacterCardSummary> cardByChar)
    {
        // Tries the event's own CardId first, then falls back to its character's lowest-id card.
        // If neither resolves, the row gets the placeholder owner name.
        var card = careerEvent.CardId is { } cardId && cardsById.TryGetValue(cardId, out var byId) ? byId
            : careerEvent.CharId is { } charId && cardByChar.TryGetValue(charId, out var byChar) ? byChar
            : null;

        return card is null
            ? new EventSearchRow(careerEvent, EventOwnerKind.Uma, "Unreleased uma")
            : new EventSearchRow(careerEvent, EventOwnerKind.Uma, card.Name,
                OwnerTitle: careerEvent.CardId is not null && !string.IsNullOrEmpty(card.Title) ? card.Title : null,
                OwnerId: card.CardId);
    }

    private static EventSearchRow ScenarioRow(
        UmaCareerEvent scenarioEvent, IReadOnlyDictionary<int, string> scenarioNames)
    {
        // The looked-up name is used only when the id is present, found and non-empty. Otherwise
        // the label becomes, for example, "Scenario #7", or "Scenario #?" when ScenarioId is null.
        var scenarioName = scenarioEvent.ScenarioId is { } id && scenarioNames.TryGetValue(id, out var name) && name.Length > 0
            ? name
            : $"Scenario #{scenarioEvent.ScenarioId?.ToString() ?? "?"}";
        return new EventSearchRow(scenarioEvent, EventOwnerKind.Scenario, scenarioName,
            OwnerTitle: null,
            OwnerId: scenarioEvent.ScenarioId);
    }

    private static EventSearchRow SupportRow(UmaCareerEvent supportEvent,
        IReadOnlyDictionary<int, UmaSupportCardSummary> supportsById, IReadOnlyDictionary<int, UmaSupportCardSummary> supportByChar)
    {
        // Resolves the owner in the same order as UmaRow. Unlike UmaRow, the owner name is the
        // character's name, and the support's Type is copied onto the row.
        var support = supportEvent.SupportId is { } supportId && supportsById.TryGetValue(supportId, out var bySupportId) ? bySupportId
            : supportEvent.CharId is { } charId && supportByChar.TryGetValue(charId, out var byChar) ? byChar
            : null;

        return support is null
            ? new EventSearchRow(supportEvent, EventOwnerKind.Support, "Unreleased card")
            : new EventSearchRow(supportEvent, EventOwnerKind.Support, support.CharName,
                OwnerTitle: supportEvent.SupportId is not null && !string.IsNullOrEmpty(support.Title) ? support.Title : null,
                OwnerId: support.SupportId)
            { OwnerType = support.Type };
    }
}

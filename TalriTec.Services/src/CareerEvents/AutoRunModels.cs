using TalriTec.Common.Models;

namespace TalriTec.Services.CareerEvents;

/// <summary>The owners an auto run draws events from: one uma card, supports and a scenario.</summary>
public record AutoRunSelection(int? CardId, IReadOnlyList<int> SupportIds, int? ScenarioId);

/// <summary>One option of a pooled event and the skill effects it grants.</summary>
public record AutoRunChoice(int Ordinal, IReadOnlyList<UmaEventEffect> Skills);

/// <summary>A pooled event with its owner row, its options and whether it is a skill pick.</summary>
public record AutoRunEvent(EventSearchRow Row, IReadOnlyList<AutoRunChoice> Choices, bool IsSkillChoice);

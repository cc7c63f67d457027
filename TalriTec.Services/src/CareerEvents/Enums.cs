/*
 * Three enums for choosing an auto-run view and for classifying event owners and event sources.
 */
namespace TalriTec.Services.CareerEvents;

public enum AutoRunView
{
    SkillChoices,
    Skills,
    AllEvents,
}

public enum EventOwnerKind
{
    Uma,
    Support,
    Scenario,
}

public enum EventSourceFilter
{
    All,
    Umas,
    Supports,
    Scenarios,
}

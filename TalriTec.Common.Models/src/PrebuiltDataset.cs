using System.Collections.Generic;

namespace TalriTec.Common.Models;

/// <summary>
/// A pre-built master-DB snapshot packaged as embedded JSON resources.
/// Used by hosts that don't have access to master.mdb directly.
/// </summary>
public record PrebuiltDataset(
    IReadOnlyList<UmaCharacterCard>    CharacterCards,
    IReadOnlyList<UmaSupportCard>      SupportCards,
    IReadOnlyList<UmaSkill>            Skills,
    IReadOnlyList<UmaRace>             Races,
    IReadOnlyDictionary<int, UmaCharacter> Characters,
    IReadOnlyList<UmaCareerEvent>      CareerEvents,
    IReadOnlyList<UmaCareerEvent>      SupportEvents,
    IReadOnlyList<UmaScenario>         Scenarios,
    IReadOnlyList<UmaCareerEvent>      ScenarioEvents,
    IReadOnlyList<UmaSpark>            Sparks);

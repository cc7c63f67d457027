namespace TalriTec.Services.Training;

/// <summary>
/// What the game showed on a facility the editor flagged: a case name, the training gains and
/// the scenario bonus gains.
/// </summary>
public record FacilityObservation(string Name, TrainingGains Base, TrainingGains Scenario);

namespace TalriTec.Services.Training;

/// <summary>
/// A training partner beside your own trainee.
/// </summary>
public record TrainingNpc(string Name, int TrainingEffectBonus);

/// <summary>
/// The known training partners.
/// </summary>
public static class TrainingNpcs
{
    /// Happy Meek carries +5% training.
    public static readonly TrainingNpc HappyMeek = new("Happy Meek", 5);

    /// A plain NPC — +5% training.
    public static readonly TrainingNpc Generic = new("NPC", 5);

    /// The given number of generic NPCs.
    public static IReadOnlyList<TrainingNpc> Generics(int count) =>
        count <= 0 ? [] : Enumerable.Repeat(Generic, count).ToList();
}

/// <summary>
/// The training-simulator boundary: it turns a facility the editor flagged into the
/// snippet a model addresses it by.
/// </summary>
public static class TrainingSimSnippets
{
    /// <summary>
    /// The scoped snippet for one flagged facility — everything the editor decided to say
    /// about it, phrased the way the model needs it.
    /// </summary>
    public static string For(TrainingSimState state, TrainingType facility, FacilityObservation observation) =>
        TrainingCaseSnippet.Build(
            observation.Name, state.Scenario, facility, state.Levels.For(facility),
            state.MoodLevel, state.Growth, state.SupportsFor(facility), state.NpcsFor(facility),
            state.AoharuFor(facility), state.MantFor(facility), observation.Base, observation.Scenario);
}

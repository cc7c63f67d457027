using TalriTec.Abstractions;
using TalriTec.Common.Models;

namespace TalriTec.Services.Veterans;

/// <summary>
/// The build to open with: <paramref name="build"/>'s own grades, with every
/// aptitude it does not carry filled in from the uma's native baseline.
/// Fields the build already holds are never overwritten.
/// </summary>
public static class VeteranBuildSeed
{
    /// <summary>
    /// <paramref name="build"/> unchanged when no uma is chosen; otherwise its
    /// blank aptitudes filled from <paramref name="card"/>.
    /// </summary>
    public static VeteranBuild From(VeteranBuild build, UmaAptitudes? card)
    {
        if (card is null) return build;
        var result = build;
        foreach (var name in VeteranBuild.Names)
            if (string.IsNullOrWhiteSpace(result.GradeOf(name)))
                result = result.With(name, GradeOf(card, name));
        return result;
    }

    /// <summary>
    /// Whether filling from a chosen uma would change <paramref name="build"/>.
    /// </summary>
    public static bool CanFill(VeteranBuild build, UmaAptitudes? card) =>
        card is not null && From(build, card) != build;

    /// <summary>
    /// The uma's native aptitudes with no grades of an existing build kept:
    /// <see cref="From"/> over the empty build.
    /// </summary>
    public static VeteranBuild Baseline(UmaAptitudes card) => From(VeteranBuild.Empty, card);

    /// <summary>
    /// Whether resetting to the native baseline would change
    /// <paramref name="build"/>.
    /// </summary>
    public static bool CanReset(VeteranBuild build, UmaAptitudes? card) =>
        card is not null && Baseline(card) != build;

    /// <summary>
    /// Unknown names give an empty grade, which leaves that field blank.
    /// </summary>
    private static string GradeOf(UmaAptitudes card, string name) => name switch
    {
        "Turf" => card.Turf,
        "Dirt" => card.Dirt,
        "Sprint" => card.Sprint,
        "Mile" => card.Mile,
        "Medium" => card.Medium,
        "Long" => card.Long,
        "Front" => card.Front,
        "Pace" => card.Pace,
        "Late" => card.Late,
        "End" => card.End,
        _ => "",
    };
}

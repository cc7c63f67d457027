namespace TalriTec.Services.Veterans;

/// <summary>
/// The eight grades in ascending order, with a stepping operation
/// that never leaves the ladder's endpoints.
/// </summary>
public static class VeteranGradeLadder
{
    /// <summary>Grade ids from G up to S.</summary>
    public static readonly string[] Ascending = ["G", "F", "E", "D", "C", "B", "A", "S"];

    /// <summary>Moves the grade by a number of steps, or leaves it as it is when that would go past either end.</summary>
    public static string Step(string grade, int by)
    {
        int index = Array.IndexOf(Ascending, Normalize(grade));
        if (index < 0)
        {
            // An unrecognised or blank grade steps up to G. Stepping it down, or by zero, returns
            // it unchanged.
            return by > 0 ? Ascending[0] : grade;
        }

        int target = index + by;
        // Stepping past either end returns the input as it was given, not its normalised form.
        return target >= 0 && target < Ascending.Length ? Ascending[target] : grade;
    }

    /// <summary>True when stepping would change the grade.</summary>
    public static bool CanStep(string grade, int by) => Step(grade, by) != grade;

    /// <summary>
    /// Case and whitespace are ignored, so " c " is found as C.
    /// </summary>
    private static string Normalize(string grade) => string.IsNullOrWhiteSpace(grade) ? "" : grade.Trim().ToUpperInvariant();
}

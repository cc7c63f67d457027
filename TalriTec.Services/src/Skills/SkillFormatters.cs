/*
 * Turns skill numbers and condition strings into display text; numbers use the invariant culture,
 * so the decimal separator is always a dot.
 */
using System.Globalization;
using TalriTec.Common.Models;

namespace TalriTec.Services.Skills;

public static class SkillFormatters
{
    public static string Value(double value) =>
        value.ToString("0.####", CultureInfo.InvariantCulture);

    /// <summary>
    /// Only positive values gain a plus; negatives keep their own minus.
    /// </summary>
    public static string SignedValue(double value) =>
        value > 0 ? "+" + Value(value) : Value(value);

    /// <summary>
    /// Non-positive durations give an empty string; 12.34 prints as "12.3 s".
    /// </summary>
    public static string Duration(double seconds) =>
        seconds <= 0 ? "" : seconds.ToString("0.#", CultureInfo.InvariantCulture) + " s";

    /// <summary>Splits a condition string on "&" into its individual, still-raw terms, leaving out
    /// the "always==1" placeholder.</summary>
    public static IReadOnlyList<string> ConditionTerms(string? condition)
    {
        if (string.IsNullOrEmpty(condition))
        {
            return new List<string>();
        }

        return condition.Split('&', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Where(term => term != "always==1")
            .ToList();
    }
}

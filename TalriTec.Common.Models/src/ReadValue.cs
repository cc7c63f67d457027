namespace TalriTec.Common.Models;

/// <summary>
/// A single detected-and-matched value off the result screen (technique level,
/// a skill-list row, etc.). <see cref="Confidence"/> is the read/match confidence
/// (0..1); <see cref="Region"/> is where it was read from, for debug overlays.
/// </summary>
public record ReadValue(string Text, double Confidence, ReadRect? Region = null)
{
    /// <summary>An empty read that's safe to render—no text and zero confidence.</summary>
    public static ReadValue Missing { get; } = new("", 0, null);

    /// <summary>True when this <see cref="Text"/> is a real match (not whitespace / empty).</summary>
    public bool IsSet => !string.IsNullOrWhiteSpace(Text);
}

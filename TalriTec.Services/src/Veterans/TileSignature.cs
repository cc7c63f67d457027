using System.Globalization;

namespace TalriTec.Services.Veterans;

/// <summary>
/// The colour signature of a support tile's art: its mean colour in a 4x4 grid, row by row, as R, G, B
/// hex pairs (96 hex digits). Decoded signatures are centred and scaled to unit spread, so a distance
/// ignores overall brightness: 0 for the same layout, about 1.41 for unrelated ones, 2 at most.
/// </summary>
public static class TileSignature
{
    private const int Length = 48;

    /// <summary>Null when the text is not 96 hex digits, or is one flat colour.</summary>
    public static double[]? Decode(string signature)
    {
        if (signature.Length != Length * 2) return null;
        var values = new double[Length];
        for (var index = 0; index < Length; index++)
        {
            if (!byte.TryParse(signature.AsSpan(index * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value)) return null;
            values[index] = value;
        }
        var mean = values.Average();
        var spread = Math.Sqrt(values.Sum(value => (value - mean) * (value - mean)) / Length);
        return spread == 0 ? null : values.Select(value => (value - mean) / spread).ToArray();
    }

    /// <summary>Root mean square difference of the two decoded signatures; -1 when the reference does not decode.</summary>
    public static double Distance(double[] signature, string reference)
    {
        if (Decode(reference) is not { } other) return -1;
        return Math.Sqrt(signature.Zip(other, (a, b) => (a - b) * (a - b)).Sum() / Length);
    }
}

/*
 * Reduces an image region to a 64-bit brightness-gradient fingerprint and compares two
 * fingerprints by counting differing bits, so similar tiles score low.
 */
using System.Globalization;
using System.Numerics;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace TalriTec.Api.Services.Vision;

public static class TileHash
{
    public static string Of(Image<Rgba32> region)
    {
        // Nine columns give eight left-to-right comparisons per row; after grayscale the red
        // channel carries brightness.
        using var image = region.Clone(context => context.Resize(9, 8, KnownResamplers.Lanczos3).Grayscale());
        ulong hash = 0;

        for (var row = 0; row < 8; row++)
        {
            for (var column = 0; column < 8; column++)
            {
                var left = image[column, row].R;
                var right = image[column + 1, row].R;
                // The first comparison ends in the highest bit after 63 shifts.
                hash = (hash << 1) | (left < right ? 1UL : 0UL);
            }
        }

        return hash.ToString("x16", CultureInfo.InvariantCulture);
    }

    public static int Distance(string left, string right)
    {
        if (!ulong.TryParse(left, NumberStyles.HexNumber, null, out var l) ||
            !ulong.TryParse(right, NumberStyles.HexNumber, null, out var r))
        {
            // Unparseable input counts as maximally different.
            return 64;
        }

        return BitOperations.PopCount(l ^ r);
    }
}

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
        // Nine columns by eight rows gives eight horizontal comparisons per row, so 64 bits fill
        // the ulong exactly.
        using var image = region.Clone(context => context.Resize(9, 8, KnownResamplers.Lanczos3).Grayscale());
        ulong hash = 0;

        for (var x = 0; x < 8; x++)
        {
            for (var y = 0; y < 8; y++)
            {
                // The indexer takes column then row, so y is the column and x the row here.
                var left = image[y, x].R;
                var right = image[y + 1, x].R;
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
            // 64 is the largest possible bit difference, so unreadable input counts as completely
            // different.
            return 64;
        }

        return BitOperations.PopCount(l ^ r);
    }
}

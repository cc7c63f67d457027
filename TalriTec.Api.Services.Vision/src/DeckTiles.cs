using System.Text;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace TalriTec.Api.Services.Vision;

/// <summary>What a deck slot's tile shows beyond its level: art hash, limit break, borrowed band.</summary>
public sealed record DeckMarks(string Hash, int LimitBreak, bool Borrowed, double Confidence, string Signature);

/// <summary>
/// Reads a deck slot: the four limit-break diamonds on its mark row (lit gold, unlit grey), the
/// orange friend band of a borrowed card, and the hash and colour signature of its art.
/// </summary>
public static class DeckTiles
{
    public static readonly Rgba32 LitDiamond = new(255, 200, 40);
    public static readonly Rgba32 UnlitDiamond = new(165, 165, 175);
    public static readonly Rgba32 FriendBand = new(240, 140, 30);

    /// <summary>Null when the slot is empty: no mark row holds diamonds.</summary>
    public static DeckMarks? Read(ModalImage modal, int slot)
    {
        var tile = ModalLayout.DeckTile(slot);
        var borrowed = IsFriendBand(modal, slot);
        var row = ModalLayout.DeckMarkY(borrowed);
        int lit = 0, known = 0;
        foreach (var offset in ModalLayout.DeckDiamondOffsets)
        {
            if (modal.At(tile.Left + offset, row) is not { } pixel) continue;
            var hsv = Hsv.Of(pixel);
            if (hsv.Saturation >= 0.5 && hsv.Value >= 0.7 && hsv.HueDistance(47) <= 15)
            {
                lit++;
                known++;
            }
            else if (hsv.Saturation < 0.15 && hsv.Value is > 0.5 and < 0.8)
            {
                known++;
            }
        }
        if (known < 2)
        {
            return null;
        }

        using var art = modal.Crop(ModalLayout.DeckHash(slot));
        if (art is null)
        {
            return null;
        }
        return new DeckMarks(TileHash.Of(art), lit, borrowed, (double)known / ModalLayout.DeckDiamondOffsets.Length,
            Signature(art));
    }

    private static bool IsFriendBand(ModalImage modal, int slot)
    {
        var band = ModalLayout.DeckFriendsBand(slot);
        int samples = 0, orange = 0;
        for (var x = band.Left; x < band.Right; x += 4)
        {
            if (modal.At(x, band.Top + band.Height / 2) is not { } pixel) continue;
            samples++;
            var hsv = Hsv.Of(pixel);
            if (hsv.Saturation >= 0.6 && hsv.HueDistance(30) <= 12) orange++;
        }
        return samples > 0 && orange > samples * 0.6;
    }

    /// <summary>
    /// The art's mean colour in a 4x4 grid, row by row, as R, G, B hex pairs (96 hex digits).
    /// </summary>
    private static string Signature(Image<Rgba32> art)
    {
        var text = new StringBuilder(96);
        for (var row = 0; row < 4; row++)
        {
            for (var column = 0; column < 4; column++)
            {
                long r = 0, g = 0, b = 0, count = 0;
                for (var y = row * art.Height / 4; y < (row + 1) * art.Height / 4; y++)
                {
                    for (var x = column * art.Width / 4; x < (column + 1) * art.Width / 4; x++)
                    {
                        var pixel = art[x, y];
                        r += pixel.R;
                        g += pixel.G;
                        b += pixel.B;
                        count++;
                    }
                }
                count = Math.Max(1, count);
                text.Append($"{r / count:x2}{g / count:x2}{b / count:x2}");
            }
        }
        return text.ToString();
    }
}

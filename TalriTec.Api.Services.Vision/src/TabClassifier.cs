using SixLabors.ImageSharp;

namespace TalriTec.Api.Services.Vision;

/// <summary>
/// Tells the open tab from the row of tab headers between the aptitudes and the lists: the open
/// tab is filled with the header green, the others are pale.
/// </summary>
public static class TabClassifier
{
    public static readonly IReadOnlyList<string> Names = ["CareerInfo", "Skills", "Inspiration"];

    /// <summary>The header of tab <paramref name="index"/>, in modal units.</summary>
    public static RectangleF Header(int index) => new(20 + index * 158, 300, 150, 32);

    /// <summary>The open tab's name, or "" when no single tab reads as open.</summary>
    public static string Of(ModalImage modal)
    {
        var open = new List<string>();
        for (var index = 0; index < Names.Count; index++)
        {
            var box = Header(index);
            int samples = 0, green = 0;
            // The header's rim is sampled, clear of its label in the middle.
            for (var x = box.Left + 4; x < box.Right - 4; x += 6)
            {
                foreach (var y in new[] { box.Top + 3, box.Bottom - 3 })
                {
                    if (modal.At(x, y) is not { } pixel) continue;
                    samples++;
                    if (ModalAnchor.IsHeader(pixel)) green++;
                }
            }
            if (samples > 0 && green > samples * 0.8) open.Add(Names[index]);
        }
        return open.Count == 1 ? open[0] : "";
    }
}

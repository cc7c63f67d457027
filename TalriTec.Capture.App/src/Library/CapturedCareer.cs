using TalriTec.Abstractions;
using TalriTec.Common.Models;

namespace TalriTec.Capture.Library;

/// <summary>
/// One career the capture stored: its record's id, its folder under the output folder, when it was
/// captured, and how much of its reading is still to check.
/// </summary>
public sealed record CapturedCareer(
    string VeteranId,
    CareerKey Key,
    string Folder,
    DateTimeOffset CapturedAt,
    int Doubtful,
    int Unread)
{
    public bool IsSettled => Doubtful == 0 && Unread == 0;
}

/// <summary>
/// What tells one career from another before anything is matched: the name, title, rating and
/// stats as read off the details screen. It is also the name shown while nothing else names the uma.
/// </summary>
public sealed record CareerKey(string Name, string Title, int Rating, VeteranStats Stats)
{
    /// <summary>The key of a reading; the identity is read on every tab.</summary>
    public static CareerKey Of(ScreenshotReading reading)
    {
        var stats = reading.Stats.Select(stat => Number(stat.Text)).Concat(Enumerable.Repeat(0, 5)).ToArray();
        return new CareerKey(reading.Name.Text.Trim(), reading.Title.Text.Trim(), Number(reading.Rating.Text),
            new VeteranStats(stats[0], stats[1], stats[2], stats[3], stats[4]));
    }

    private static int Number(string text) =>
        int.TryParse(new string(text.Where(char.IsAsciiDigit).ToArray()), out var value) ? value : 0;
}

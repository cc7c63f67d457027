namespace TalriTec.Services.Planner;

/// <summary>
/// The career calendar: three years of twelve months, each an early and a late half, numbered as
/// turns 1 to 72 from Junior Early Jan.
/// </summary>
public static class CareerTurns
{
    public static readonly string[] CalendarMonths =
        ["Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"];

    /// <summary>Each calendar month's place in a year that starts in April (Apr 0 … Mar 11).</summary>
    public static readonly int[] CalToAprOffset = [9, 10, 11, 0, 1, 2, 3, 4, 5, 6, 7, 8];

    public static readonly string[] YearLabels = ["Junior", "Classic", "Senior"];

    /// <summary>The turn of a year (0..2), calendar month (0..11) and half (0 early, 1 late).</summary>
    public static int Turn(int yearIndex, int calMonthIndex, int half) => yearIndex * 24 + calMonthIndex * 2 + half + 1;

    /// <summary>For example turn 35 gives "Classic Late Jun"; a turn outside 1..72 gives "Turn N".</summary>
    public static string Label(int turn)
    {
        if (turn is < 1 or > 72) return $"Turn {turn}";
        var index = turn - 1;
        return $"{YearLabels[index / 24]} {(index % 2 == 0 ? "Early" : "Late")} {CalendarMonths[index % 24 / 2]}";
    }
}

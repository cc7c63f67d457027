/*
 * Turns an optional change timestamp into a short relative phrase such as "3 days ago", or null
 * when there is no timestamp.
 */
namespace TalriTec.Services;

/// <summary>Friendly "moved to this category" text for roster rows.</summary>
public static class RosterChangedText
{
    public static string? Describe(DateTimeOffset? changedAt)
        => Describe(changedAt, DateTimeOffset.UtcNow);

    /// <summary>
    /// A timestamp in the future gives a negative elapsed time, which is under one minute, so it
    /// reads "just now".
    /// </summary>
    public static string? Describe(DateTimeOffset? changedAt, DateTimeOffset now)
    {
        if (changedAt == null) return null;
        var elapsed = now - changedAt.Value;
        if (elapsed < TimeSpan.FromMinutes(1)) return "just now";
        if (elapsed < TimeSpan.FromHours(1)) return Ago(elapsed.TotalMinutes, "minute");
        if (elapsed < TimeSpan.FromDays(1)) return Ago(elapsed.TotalHours, "hour");
        if (elapsed < TimeSpan.FromDays(30)) return Ago(elapsed.TotalDays, "day");
        // Months count as 30 days and years as 365. For example, 45 days gives 1.5, which is shown
        // as "1 month ago".
        if (elapsed < TimeSpan.FromDays(365)) return Ago(elapsed.TotalDays / 30, "month");
        return Ago(elapsed.TotalDays / 365, "year");
    }

    private static string Ago(double amount, string unit)
    {
        // The amount is cut toward zero, so 1.9 hours reads "1 hour ago".
        var count = (int)amount;
        return count == 1 ? $"1 {unit} ago" : $"{count} {unit}s ago";
    }
}

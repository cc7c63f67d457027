namespace TalriTec.Services.Events;

/// <summary>An event's start-end datetime range in UTC.</summary>
/// <param name="Slug">Stable event identifier.</param>
/// <param name="Title">Wiki link title.</param>
/// <param name="Href">Full wiki URL.</param>
/// <param name="Starts">Range start in UTC; null when unknown.</param>
/// <param name="Ends">Range end in UTC (exclusive); null when unknown.</param>
public sealed record EventWindow(string Slug, string Title, string Href, DateTimeOffset? Starts, DateTimeOffset? Ends)
{
	/// <summary>Whether <paramref name="now"/> falls within the window (UTC).</summary>
	public bool IsActiveAt(DateTimeOffset now)
	{
		if (Starts is { } s && now < s)
		{
			return false;
		}

		if (Ends is { } e && now >= e)
		{
			return false;
		}

		return true;
	}
}

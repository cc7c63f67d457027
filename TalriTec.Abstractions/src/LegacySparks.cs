/*
 * Holds one blue and one pink legacy spark plus a list of white sparks, along with shared key
 * lists, a star limit and a shared empty instance. IsSet is true as soon as any one of the three
 * parts carries data.
 */
using System;
using System.Collections.Generic;

namespace TalriTec.Abstractions;

public record LegacySparks(LegacySpark Blue, LegacySpark Pink)
{
	public static readonly IReadOnlyList<string> BlueKeys = ["Speed", "Stamina", "Power", "Guts", "Wisdom"];
	/// <summary>
	/// Pink keys are the surface, distance and style lists of VeteranBuild joined in that order.
	/// </summary>
	public static readonly IReadOnlyList<string> PinkKeys = [.. VeteranBuild.Surfaces, .. VeteranBuild.Distances, .. VeteranBuild.Styles];
	public static readonly int MaxStars = 3;
	public static readonly IReadOnlyList<LegacyWhiteSpark> NoWhites = Array.Empty<LegacyWhiteSpark>();
	public static LegacySparks Empty { get; } = new LegacySparks(LegacySpark.Empty, LegacySpark.Empty);
	public IReadOnlyList<LegacyWhiteSpark> Whites { get; init; } = NoWhites;
	public bool IsSet => Blue.IsSet || Pink.IsSet || Whites.Count > 0;
}

namespace TalriTec.Abstractions;

public record VeteranStats(int Speed, int Stamina, int Power, int Guts, int Wisdom)
{
	public static VeteranStats Empty { get; } = new(0, 0, 0, 0, 0);
}

public record VeteranRaceRecord(int Starts, int Wins, int UniqueG1Wins)
{
	public static VeteranRaceRecord Empty { get; } = new(0, 0, 0);
}

public record VeteranDeckCard(int SupportId, int LimitBreak, bool Borrowed)
{
	public bool IsSet => SupportId > 0;
}

/// <summary>
/// The ten aptitude grades, one letter each (S to G), "" where unknown.
/// </summary>
public record VeteranBuild(string Turf, string Dirt, string Sprint, string Mile, string Medium, string Long,
	string Front, string Pace, string Late, string End)
{
	public static IReadOnlyList<string> Surfaces { get; } = ["Turf", "Dirt"];
	public static IReadOnlyList<string> Distances { get; } = ["Sprint", "Mile", "Medium", "Long"];
	public static IReadOnlyList<string> Styles { get; } = ["Front", "Pace", "Late", "End"];
	public static IReadOnlyList<string> Names { get; } = [.. Surfaces, .. Distances, .. Styles];
	public static IReadOnlyList<string> Grades { get; } = ["S", "A", "B", "C", "D", "E", "F", "G"];
	public static VeteranBuild Empty { get; } = new("", "", "", "", "", "", "", "", "", "");

	/// <summary>The grade of the named aptitude; "" for an unknown name.</summary>
	public string GradeOf(string name) => name switch
	{
		"Turf" => Turf,
		"Dirt" => Dirt,
		"Sprint" => Sprint,
		"Mile" => Mile,
		"Medium" => Medium,
		"Long" => Long,
		"Front" => Front,
		"Pace" => Pace,
		"Late" => Late,
		"End" => End,
		_ => ""
	};

	/// <summary>A copy with the named aptitude set; an unknown name changes nothing.</summary>
	public VeteranBuild With(string name, string grade) => name switch
	{
		"Turf" => this with { Turf = grade },
		"Dirt" => this with { Dirt = grade },
		"Sprint" => this with { Sprint = grade },
		"Mile" => this with { Mile = grade },
		"Medium" => this with { Medium = grade },
		"Long" => this with { Long = grade },
		"Front" => this with { Front = grade },
		"Pace" => this with { Pace = grade },
		"Late" => this with { Late = grade },
		"End" => this with { End = grade },
		_ => this
	};
}

/// <summary>A blue or pink spark: its stat or aptitude key and its stars.</summary>
public record LegacySpark(string Key, int Stars)
{
	public static LegacySpark Empty { get; } = new("", 0);
	public bool IsSet => !string.IsNullOrEmpty(Key);
}

/// <summary>A white spark: its spark group and its stars.</summary>
public record LegacyWhiteSpark(int GroupId, int Stars)
{
	public bool IsSet => GroupId > 0;
}

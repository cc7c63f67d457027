namespace TalriTec.Services.Cm;

/// <summary>The choices the meet editor offers for race conditions; the first of each is the default.</summary>
public static class CmEditOptions
{
    public static readonly IReadOnlyList<string> Weathers = ["Sunny", "Cloudy", "Rainy", "Snowy"];
    public static readonly IReadOnlyList<string> Grounds = ["Firm", "Good", "Soft", "Heavy"];
    public static readonly IReadOnlyList<string> Seasons = ["Spring", "Summer", "Autumn", "Winter"];
    public static readonly IReadOnlyList<string> Times = ["Day", "Evening", "Night"];
}

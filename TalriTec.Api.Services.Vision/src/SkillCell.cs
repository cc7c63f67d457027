namespace TalriTec.Api.Services.Vision;

/// <summary>One tile of the skill list: its column (0 or 1), centre line in modal units, and rarity.</summary>
public sealed record SkillCell(int Column, double Centre, int Rarity);

namespace TalriTec.Services;

/// <summary>One unique's per-stat contribution: the effect type and its amount. Pure data.</summary>
public record UniqueContribution(int? EffectTypeId, int Amount);

/// <summary>A unique's skill-config edit: an index and its new value. Pure data.</summary>
public record UniqueConfigChange(int Index, int Value);

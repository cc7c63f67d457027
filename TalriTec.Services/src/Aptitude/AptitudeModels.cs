/*
 * Immutable records that group pink requirements and S targets into one plan, along with slot and
 * spark totals.
 */
using System.Collections.Generic;

namespace TalriTec.Services.Aptitude;

public sealed record AptitudePinkRequirement(string Key, string Label, string Source, string Target, int Pinks);
public sealed record AptitudeSTarget(string Key, string Label, string Source, int ReachACost);
/// <summary>
/// OverBudget is a stored flag, and nothing here computes it from the slot counts.
/// </summary>
public sealed record AptitudePlan(
    IReadOnlyList<AptitudePinkRequirement> Raises,
    IReadOnlyList<AptitudeSTarget> STargets,
    int UsedSlots,
    int FreeSlots,
    int FreeSparks,
    bool OverBudget);

/*
 * Names one UmaStatBonuses integer by key, label and icon, with a getter reading it.
 */
using TalriTec.Common.Models;

namespace TalriTec.Services.Characters;

public sealed record StatBonusDimension(
    string Key,
    string Label,
    Func<UmaStatBonuses, int> Get,
    string Icon);

/*
 * Names one UmaAptitudes value by key and label, with a getter returning it as a string.
 */
using TalriTec.Common.Models;

namespace TalriTec.Services.Characters;

public sealed record AptitudeDimension(
    string Key,
    string Label,
    Func<UmaAptitudes, string> Get);

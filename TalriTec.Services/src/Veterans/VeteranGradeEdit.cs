/*
 * Pairs a name with a grade string as one immutable value.
 */
using TalriTec.Abstractions;

namespace TalriTec.Services.Veterans;

public record VeteranGradeEdit(string Name, string Grade);

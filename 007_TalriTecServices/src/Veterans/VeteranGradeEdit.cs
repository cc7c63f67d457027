using TalriTec.Abstractions;
using TalriTec.Common.Display;

namespace TalriTec.Services.Veterans;

public record VeteranGradeEdit(string Name, string Grade);

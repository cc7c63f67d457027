using System.Linq;
using TalriTec.Common.Models;

namespace TalriTec.Services.Veterans;

/// <summary>
/// Which capture a value was read from, and where within it.
/// </summary>
/// <param name="Shot">0-based capture index within the group.</param>
/// <param name="Region">Pixel rect inside that capture.</param>
public record ReadSource(int Shot, ReadRect Region);

/*
 * Reads skills-previous.json from the data directory on every Load call, with no caching.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using TalriTec.Common;
using TalriTec.Common.Models;
using TalriTec.Data.Support;

namespace TalriTec.Data.Services;

/// <summary>
/// Reads the stored skill baseline from its data file on demand.
/// </summary>
public sealed class JsonSkillBaselineSource(DataPaths paths) : ISkillBaselineSource
{
    private const string BaselineFileName = "skills-previous.json";

    private readonly string baselinePath = Path.Combine(paths.DataDirectory, BaselineFileName);

    public IReadOnlyList<UmaSkill>? Load()
    {
        // A missing file returns null, meaning no baseline. A file holding JSON null yields an
        // empty list, which counts as an existing baseline with no skills.
        if (!File.Exists(baselinePath))
        {
            return null;
        }

        using var stream = File.OpenRead(baselinePath);
        return JsonSerializer.Deserialize<List<UmaSkill>>(stream, UmaJson.Options) ?? [];
    }
}

/*
 * Loads a list of skills that serves as a baseline.
 */
using TalriTec.Common.Models;

namespace TalriTec.Data.Services;

public interface ISkillBaselineSource
{
    IReadOnlyList<UmaSkill> Load();
}

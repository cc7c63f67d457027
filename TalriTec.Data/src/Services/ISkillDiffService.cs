/*
 * Reports, per skill id, its diff status and its full diff.
 */
using TalriTec.Common.Models;

namespace TalriTec.Data.Services;

public interface ISkillDiffService
{
    SkillDiffStatus GetStatus(int skillId);
    SkillDiff GetDiff(int skillId);
}

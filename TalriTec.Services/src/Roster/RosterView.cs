/*
 * Three roster view modes: everything, the collection, or owned entries only.
 */
namespace TalriTec.Services.Roster;

public enum RosterView
{
    All,
    Collection,
    Owned,
}

/*
 * Three cleat hammer options, with None as the zero default value.
 */
namespace TalriTec.Services.Planner;

public enum CleatHammer
{
    None,
    Silver,
    Gold,
}

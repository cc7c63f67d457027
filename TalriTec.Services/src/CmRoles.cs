/*
 * Role names kept as string constants, so every role check uses one spelling.
 */
namespace TalriTec.Services;

public static class CmRoles
{
    public const string Editor = "Editor";
    public const string Admin = "Admin";
}

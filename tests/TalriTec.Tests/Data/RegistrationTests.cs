/*
 * Checks that building AddUmaData fails at once with a message naming what is missing: the right
 * connection string for the database store, or the absent file for the JSON store.
 * MissingDataFileTests renames a shipped data file, so it runs in ProcessStateCollection and
 * restores the file in a finally block.
 */
using TalriTec.Data.Support;

namespace TalriTec.Tests.Data;

public class RegistrationTests
{
    /// <summary>
    /// A blank UmaGameData counts as unset. With Database:Mode set to localMirror, the message
    /// names UmaLocal instead of Uma.
    /// </summary>
    [Theory]
    [InlineData(null, null, "ConnectionStrings:Uma is not configured")]
    [InlineData(null, " ", "ConnectionStrings:Uma is not configured")]
    [InlineData("localMirror", null, "ConnectionStrings:UmaLocal is not configured")]
    public void DatabaseStoreWithoutConnectionStringSaysWhichOneIsMissing(string? mode, string? gameData, string message)
    {
        var error = Assert.Throws<InvalidOperationException>(() =>
            UmaDataTestHost.Build(("Database:Mode", mode), ("ConnectionStrings:UmaGameData", gameData)));
        Assert.Contains(message, error.Message);
    }
}

[Collection(ProcessStateCollection.Name)]
public class MissingDataFileTests
{
    [Fact]
    public void JsonStoreNamesAMissingRequiredFile()
    {
        var file = Path.Combine(new DataPaths().DataDirectory, "support-events.json");
        // Renaming instead of deleting lets the finally block put the file back.
        File.Move(file, file + ".away");
        try
        {
            var error = Assert.Throws<InvalidOperationException>(() => UmaDataTestHost.Build(("GameData:Source", "Json")));
            Assert.Contains("support-events.json", error.Message);
            // Only the missing file is named; races.json is present and stays out of the message.
            Assert.DoesNotContain("races.json", error.Message);
        }
        finally
        {
            File.Move(file + ".away", file);
        }
    }
}

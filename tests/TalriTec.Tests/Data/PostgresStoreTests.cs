using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using TalriTec.Abstractions;
using TalriTec.Common;
using TalriTec.GameData;

namespace TalriTec.Tests.Data;

public class PostgresStoreTests
{
    /// <summary>
    /// Creates the game schema from the shipped schema.sql, fills it from the shipped sample-data.sql,
    /// and asks both stores every question. Skipped when no server is configured.
    /// </summary>
    [Fact]
    public async Task DatabaseStoreGivesTheJsonStoresAnswers()
    {
        var connection = Environment.GetEnvironmentVariable("TALRITEC_GAMEDATA_CONNECTION");
        if (string.IsNullOrWhiteSpace(connection))
            return;

        using (var context = NewContext(connection))
        {
            context.Database.ExecuteSqlRaw("DROP SCHEMA IF EXISTS game CASCADE");
            context.Database.ExecuteSqlRaw(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
        }

        var empty = Assert.Throws<InvalidOperationException>(() => UmaDataTestHost.Build(("ConnectionStrings:Uma", connection)));
        Assert.Contains("holds no dataset", empty.Message);

        // Not ExecuteSqlRaw: it reads the braces of the JSON values as format items.
        await using (var db = new NpgsqlConnection(connection))
        {
            await db.OpenAsync();
            await new NpgsqlCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "sample-data.sql")), db).ExecuteNonQueryAsync();
        }
        using var json = UmaDataTestHost.Build(("GameData:Source", "Json"));

        // UmaGameData wins over the Database:Mode key, which here names nothing usable.
        using var database = UmaDataTestHost.Build(("ConnectionStrings:UmaGameData", connection), ("ConnectionStrings:Uma", "Host=unused.invalid"));
        var fromDatabase = await Answers(database.GetRequiredService<IUmaDataClient>());
        Assert.Equal(await Answers(json.GetRequiredService<IUmaDataClient>()), fromDatabase);

        // A blank UmaGameData falls through to Uma.
        using var fallback = UmaDataTestHost.Build(("ConnectionStrings:UmaGameData", " "), ("ConnectionStrings:Uma", connection));
        Assert.Equal(4, (await fallback.GetRequiredService<IUmaDataClient>().GetCharactersAsync()).Count);
    }

    private static GameDataDbContext NewContext(string connection) =>
        new(new DbContextOptionsBuilder<GameDataDbContext>().UseGameData(connection).Options);

    /// <summary>The client's answers as JSON, events split by source; neither store promises an order
    /// (jsonb reorders a dictionary's keys), so arrays and objects are sorted.</summary>
    private static async Task<string[]> Answers(IUmaDataClient client) =>
    [
        Json(await client.GetCharacterCardsAsync()) + Json(await client.GetCharactersAsync()) + Json(await client.GetCharacterCardAsync(100101)),
        Json(await client.GetSkillsAsync()) + Json(await client.GetSkillAsync(100011)) + Json(await client.GetSkillDiffAsync(200012)),
        Json(await client.GetSupportsAsync()) + Json(await client.GetSupportsFullAsync()) + Json(await client.GetSupportAsync(30001)),
        Json(await client.GetRacesAsync()),
        Json(await client.GetCareerEventsForCardAsync(100101)),
        Json(await client.GetSupportEventsAsync(30001)),
        Json(await client.GetAllCareerEventsAsync()),
        Json(await client.GetAllSupportEventsAsync()),
        Json(await client.GetAllScenarioEventsAsync()),
        Json(await client.GetScenariosAsync()),
        Json(await client.GetSparksAsync()),
        Json(await client.GetCountsAsync()),
    ];

    private static string Json(object? value) => Sorted(JsonSerializer.SerializeToNode(value, UmaJson.Options))?.ToJsonString() ?? "null";

    private static JsonNode? Sorted(JsonNode? node) => node switch
    {
        JsonArray array => new JsonArray(array.Select(Sorted).OrderBy(item => item?.ToJsonString(), StringComparer.Ordinal).ToArray()),
        JsonObject obj => new JsonObject(obj.OrderBy(pair => pair.Key, StringComparer.Ordinal).Select(pair => KeyValuePair.Create(pair.Key, Sorted(pair.Value)))),
        _ => node?.DeepClone(),
    };
}

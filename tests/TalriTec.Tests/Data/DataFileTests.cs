/*
 * Checks three file-backed parts of the data layer: SupportCardArtCatalog scanning an images
 * folder, StaticDataFiles loading JSON with and without the required flag, and
 * GameDataDbContextFactory choosing a connection string. The factory test changes an environment
 * variable and the current directory, so its class joins ProcessStateCollection and restores both
 * in a finally block.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using TalriTec.Common;
using TalriTec.Data;
using TalriTec.Data.Support;
using TalriTec.GameData;

namespace TalriTec.Tests.Data;

public class DataFileTests
{
    [Fact]
    public void SupportCardArtCatalogFindsEachArtFile()
    {
        // A fresh temp folder means the catalog scan sees only the four files written below; the
        // finally block removes it.
        var images = Directory.CreateTempSubdirectory();
        try
        {
            // The expected Count of 1 shows that neither the notes folder nor card 30002, which
            // holds only art-mid, adds to the count.
            foreach (var file in new[] { "30001/art.webp", "30001/mid.webp", "30002/art-mid.webp", "notes/art.webp" })
            {
                var path = Path.Combine(images.FullName, "support-cards", file);
                Directory.CreateDirectory(Path.GetDirectoryName(path)!);
                // Empty files are enough, since the assertions check only which files exist.
                File.WriteAllBytes(path, []);
            }

            var catalog = new SupportCardArtCatalog(images.FullName);

            // Each card's three flags follow its own files: 30001 has art and mid but no art-mid,
            // and 30002 is the reverse.
            Assert.Equal((true, true, false), (catalog.HasArt(30001), catalog.HasMid(30001), catalog.HasArtMid(30001)));
            Assert.Equal((false, false, true), (catalog.HasArt(30002), catalog.HasMid(30002), catalog.HasArtMid(30002)));
            Assert.Equal(1, catalog.Count);
        }
        finally
        {
            images.Delete(recursive: true);
        }
    }

    private sealed record TileHash(int Id, string Hash, string Signature);

    [Fact]
    public void StaticDataFilesLoadsAndThrowsOnlyForARequiredMissingFile()
    {
        var files = new StaticDataFiles(new DataPaths());

        var courses = files.Load<Dictionary<string, JsonElement>>("racetrack-data.json", required: true, UmaJson.Options);
        // Course 10501 of the shipped racetrack data must read back with a distance of 2500.
        Assert.Equal(2500, courses!["10501"].GetProperty("distance").GetInt32());
        var hashes = files.Load<List<TileHash>>("support-card-hashes.json");
        Assert.All(hashes!, hash => Assert.Matches("^[0-9a-f]{16}$", hash.Hash));
        // A missing file that is not required yields null, and the same name with required set
        // throws FileNotFoundException.
        Assert.Null(files.Load<List<TileHash>>("absent.json"));
        Assert.Throws<FileNotFoundException>(() => files.Load<List<TileHash>>("absent.json", required: true));
    }
}

[Collection(ProcessStateCollection.Name)]
public class GameDataDbContextFactoryTests
{
    private const string Variable = "TALRITEC_GAMEDATA_CONNECTION";

    [Fact]
    public void BuildsFromTheEnvironmentThenFromLocalSettings()
    {
        // Both are saved so the finally block can restore them for every other test in the
        // process.
        var saved = (Environment.GetEnvironmentVariable(Variable), Directory.GetCurrentDirectory());
        var root = Directory.CreateTempSubdirectory();
        try
        {
            File.WriteAllText(Path.Combine(root.FullName, "Repo.slnx"), "<Solution />");
            File.WriteAllText(Path.Combine(root.FullName, "appsettings.Local.json"), """{"ConnectionStrings":{"Uma":"Host=root-settings"}}""");
            var project = root.CreateSubdirectory("project");
            File.WriteAllText(Path.Combine(project.FullName, "appsettings.Local.json"), """{"ConnectionStrings":{"Uma":"Host=project-settings"}}""");
            Directory.SetCurrentDirectory(project.FullName);

            // While the variable is set, it wins over both settings files.
            Environment.SetEnvironmentVariable(Variable, "Host=from-environment");
            using (var context = new GameDataDbContextFactory().CreateDbContext([]))
                Assert.Equal("Host=from-environment", context.Database.GetConnectionString());

            // Clearing the variable makes the factory fall back to appsettings.Local.json.
            Environment.SetEnvironmentVariable(Variable, null);
            using (var context = new GameDataDbContextFactory().CreateDbContext([]))
                Assert.Equal("Host=project-settings", context.Database.GetConnectionString());
        }
        finally
        {
            Environment.SetEnvironmentVariable(Variable, saved.Item1);
            Directory.SetCurrentDirectory(saved.Item2);
            root.Delete(recursive: true);
        }
    }
}

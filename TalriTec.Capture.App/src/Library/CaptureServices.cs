using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using TalriTec.Abstractions;
using TalriTec.Api.Services.Vision;
using TalriTec.Data;
using TalriTec.Services.Veterans;

namespace TalriTec.Capture.Library;

/// <summary>The services behind the capture program.</summary>
public static class CaptureServices
{
    /// <summary>
    /// The game data from the JSON files shipped beside the program, the records kept in the output
    /// folder, the screenshot reader (its OCR model loaded on first read), the library and its resolver.
    /// Throws InvalidOperationException when the game data is missing.
    /// </summary>
    public static ServiceProvider Build(CaptureConfig config)
    {
        var settings = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string?> { ["GameData:Source"] = "Json" })
            .Build();
        var root = config.OutputPath;

        var services = new ServiceCollection();
        services.AddLogging();
        services.AddUmaData(settings);
        services.AddSingleton<SupportTileCatalog>();
        services.AddSingleton<IVeteranStorage>(new FileVeteranStorage(Path.Combine(root, "veterans.json")));
        services.AddSingleton<VeteranState>();
        services.AddOptions<OnnxOptions>();
        services.AddSingleton<ITextRecognizer, OnnxTextRecognizer>();
        services.AddSingleton<VeteranScreenshotReader>();
        services.AddSingleton<CareerResolver>();
        services.AddSingleton(provider => new CaptureLibrary(
            root,
            provider.GetRequiredService<VeteranState>(),
            provider.GetRequiredService<CareerResolver>(),
            provider.GetRequiredService<VeteranScreenshotReader>));
        return services.BuildServiceProvider();
    }
}

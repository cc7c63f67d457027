/*
 * Holds the window's configuration, image cache and icon loader, and builds the service container
 * lazily on first use of Library or Resolver. ReadyAsync starts a background catalogue load and
 * caches its task for later callers. An invalid-operation or IO failure comes back as an
 * unsuccessful LoadOutcome carrying the error message rather than as a thrown exception.
 * DisposeAsync releases the image cache and any container that was built.
 */
using Microsoft.Extensions.DependencyInjection;
using TalriTec.Capture.Library;

namespace TalriTec.Capture.App;

/// <summary>Everything the window needs: configuration, data, durable images, and icons.</summary>
public sealed class CaptureContext : IAsyncDisposable
{
    private readonly string configPath;
    private readonly Lock gate = new();
    private ServiceProvider? services;
    private Task<LoadOutcome>? warmup;

    public CaptureContext(CaptureConfig config, string configPath)
    {
        Config = config;
        this.configPath = configPath;
        Images = new ImageCache(ImageCache.DefaultDirectory);
        Icons = new IconLoader(Images);
    }

    public CaptureConfig Config { get; }
    public ImageCache Images { get; }
    public IconLoader Icons { get; }
    public CaptureLibrary Library => Services().GetRequiredService<CaptureLibrary>();
    public CareerResolver Resolver => Services().GetRequiredService<CareerResolver>();

    public void SaveConfig() => Config.Save(configPath);

    /// <summary>Loads the catalogue once; callers await it while the window is already usable.</summary>
    public Task<LoadOutcome> ReadyAsync() => warmup ??= WarmAsync();

    public async ValueTask DisposeAsync()
    {
        Images.Dispose();
        if (services is not null)
        {
            await services.DisposeAsync();
            services = null;
        }
    }

    private async Task<LoadOutcome> WarmAsync()
    {
        try
        {
            // Task.Run keeps the load, including a first container build, off the caller's thread.
            await Task.Run(() => Library.LoadAsync());
            return new LoadOutcome(true, "");
        }
        catch (Exception error) when (error is InvalidOperationException or IOException)
        {
            return new LoadOutcome(false, error.Message);
        }
    }

    private ServiceProvider Services()
    {
        lock (gate)
        {
            // The lock matters because WarmAsync reaches Library from a pool thread, so two
            // callers could otherwise each build a container.
            return services ??= CaptureServices.Build(Config);
        }
    }
}

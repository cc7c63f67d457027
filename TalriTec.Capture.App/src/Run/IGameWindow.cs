using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace TalriTec.Capture.Run;

/// <summary>The game window as the run plays it, its veteran details modal open.</summary>
public interface IGameWindow
{
    /// <summary>The window's current frame.</summary>
    Image<Rgba32> Grab();

    /// <summary>Opens a tab of the modal: "CareerInfo", "Skills" or "Inspiration".</summary>
    void OpenTab(string tab);

    /// <summary>Scrolls the open tab's list one page on.</summary>
    void Scroll();

    /// <summary>Shows the next veteran of the roster.</summary>
    void NextCareer();

    /// <summary>Whether the key with this virtual-key code is held down.</summary>
    bool IsKeyDown(int virtualKey);
}

/// <summary>Finds the game window a run plays.</summary>
public static class GameWindows
{
    /// <summary>The environment variable that names the game: "standin" plays the game's stand-in.</summary>
    public const string Setting = "TALRITEC_GAME";

    public static IGameWindow Open() => Environment.GetEnvironmentVariable(Setting) switch
    {
        "standin" => StandInGameWindow.Shared,
        _ => throw new InvalidOperationException(
            $"No game window: the game's window cannot be captured here. Set {Setting}=standin to play the game's stand-in."),
    };
}

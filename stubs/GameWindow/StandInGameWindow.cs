// A stand-in for the game's window and Windows' screen capture and input: the run plays GameStandIn
// through it. Compiled into the capture app, which TALRITEC_GAME=standin points at it.
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using TalriTec.Stubs.Game;

namespace TalriTec.Capture.Run;

public sealed class StandInGameWindow(GameStandIn game) : IGameWindow
{
    /// <summary>The game the program plays: the stand-in's roster, its first veteran's modal open.</summary>
    public static StandInGameWindow Shared { get; } = new(new GameStandIn(Roster.Sample));

    public Image<Rgba32> Grab() => Image.Load<Rgba32>(game.Grab());

    public void OpenTab(string tab) => game.OpenTab(tab);

    public void Scroll() => game.Scroll();

    public void NextCareer() => game.NextVeteran();

    // The stand-in's operator holds no key but the abort key.
    public bool IsKeyDown(int virtualKey) => game.AbortKeyDown;
}

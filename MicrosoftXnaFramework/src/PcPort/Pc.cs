/*
 * The port's host glue: its settings, the SDL start, the event pump that hands every SDL event to
 * RawEvent and follows window focus, the game state that input reads, the mouse-to-screen mapping
 * and a log. The game using the layer calls Init once, then PollEvents once a frame, and sets
 * CurrentState as it changes state.
 */
using Microsoft.Xna.Framework.Audio;

namespace Microsoft.Xna.Framework.PcPort;

public static class Pc
{
    /// <summary>
    /// Settings from settings.ini in the working directory; a first run writes the defaults there.
    /// </summary>
    public static Config Config { get; set; } = Config.Load("settings.ini");

    /// <summary>
    /// The window that mouse positions are measured in; with none, the configured size is used.
    /// </summary>
    public static IntPtr Window { get; set; }

    public static bool HasFocus { get; private set; } = true;

    /// <summary>
    /// The game's current state by name: "StatePause" while paused, "StateRace" while racing.
    /// </summary>
    public static string CurrentState { get; set; } = "";

    public static event Action<Sdl.Event> RawEvent;

    /// <summary>
    /// Where the menu pointer stands on the portrait screen, and whether it is shown.
    /// </summary>
    public static bool CursorVisible { get; private set; }
    public static Vector2 CursorPosition { get; private set; }

    public static bool InRace() => CurrentState == "StateRace";

    /// <summary>
    /// Starts SDL's events, controllers and audio, and opens the mixer's audio device.
    /// </summary>
    public static void Init()
    {
        if (Sdl.SDL_Init(Sdl.INIT_EVENTS | Sdl.INIT_GAMECONTROLLER | Sdl.INIT_AUDIO) < 0) Log("SDL_Init: " + Sdl.GetError());
        Mixer.Open();
    }

    /// <summary>
    /// Takes every queued SDL event, follows the focus events and raises RawEvent for each.
    /// Returns how many were taken.
    /// </summary>
    public static int PollEvents()
    {
        int n = 0;
        while (Sdl.SDL_PollEvent(out var e) != 0)
        {
            n++;
            if (e.type == Sdl.WINDOWEVENT && e.windowEvent == Sdl.WINDOWEVENT_FOCUS_GAINED) HasFocus = true;
            if (e.type == Sdl.WINDOWEVENT && e.windowEvent == Sdl.WINDOWEVENT_FOCUS_LOST) HasFocus = false;
            RawEvent?.Invoke(e);
        }
        return n;
    }

    public static void SetCursor(bool visible, Vector2 screen)
    {
        CursorVisible = visible;
        CursorPosition = screen;
    }

    /// <summary>
    /// Maps a window pixel to the 272x480 portrait screen. The screen is shown as large as fits,
    /// centred, turned to 480x272 when Rotation is odd; false when the pixel lies outside it.
    /// </summary>
    public static bool WindowToScreen(int x, int y, out Vector2 screen)
    {
        int w = Config.Width, h = Config.Height;
        if (Window != IntPtr.Zero) Sdl.SDL_GetWindowSize(Window, out w, out h);
        bool turned = (Config.Rotation & 1) == 1;
        float sw = turned ? 480 : 272, sh = turned ? 272 : 480;
        float scale = MathF.Min(w / sw, h / sh);
        float lx = (x - (w - sw * scale) / 2) / scale, ly = (y - (h - sh * scale) / 2) / scale;
        screen = turned ? new Vector2(ly, 480 - lx) : new Vector2(lx, ly);
        return lx >= 0 && ly >= 0 && lx < sw && ly < sh;
    }

    public static void Log(string s) => Console.Error.WriteLine("[pc] " + s);

    /// <summary>
    /// Detaches the calling thread's GL context, so another thread can make it current.
    /// </summary>
    public static void ReleaseThreadGl() => Sdl.SDL_GL_MakeCurrent(Window, IntPtr.Zero);
}

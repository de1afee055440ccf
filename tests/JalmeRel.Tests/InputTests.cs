/*
 * Runs the input layer without a window: SDL's queue is filled by SDL_PushEvent or by writing the
 * key state directly, and each Frame polls it, advances PcInput with a rising frame number and
 * reads the touch panel. The constructor restores default settings and state and runs three frames
 * so each test starts with no pending touch.
 */
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.PcPort;
using Xunit;

namespace JalmeRel.Tests;

/// <summary>SDL events pushed into SDL's queue, taken by Pc.PollEvents and turned into touches and keys by PcInput.</summary>
public unsafe class InputTests
{
    [DllImport("libSDL2-2.0.so.0")] static extern int SDL_PushEvent(ref Sdl.Event e);

    static int _frame = 1000;
    /// <summary>
    /// The static initializer runs Start once for the class; the constructor reads it so Start has
    /// run.
    /// </summary>
    static readonly bool Started = Start();

    static bool Start()
    {
        Sdl.SDL_Init(Sdl.INIT_EVENTS);
        PcInput.Init();
        return true;
    }

    static TouchLocation[] Frame()
    {
        Pc.PollEvents();
        PcInput.Update(++_frame);
        return TouchPanel.GetState().ToArray();
    }

    static void Push(uint type, int a, int x = 0, int y = 0)
    {
        var e = new Sdl.Event { type = type };
        // Key events carry only a scancode; any other type is filled as a mouse button event at x,
        // y.
        if (type == Sdl.KEYDOWN) e.scancode = a; else { e.mouseButton = (byte)a; e.mouseX = x; e.mouseY = y; }
        Assert.Equal(1, SDL_PushEvent(ref e));
    }

    /// <summary>
    /// Writes straight into SDL's key state array, so a key counts as held without any event.
    /// </summary>
    static void Hold(int scancode, byte down) => Sdl.SDL_GetKeyboardState(out _)[scancode] = down;

    public InputTests()
    {
        Assert.True(Started);
        Pc.Config = new Config();
        Pc.CurrentState = "";
        Frame(); Frame(); Frame();
    }

    [Fact]
    public void AMouseClickBecomesATouchOnThePortraitScreen()
    {
        Push(Sdl.MOUSEBUTTONDOWN, 1, 640, 360);
        var t = Assert.Single(Frame());
        Assert.Equal(TouchLocationState.Pressed, t.State);
        // The test expects the click at the centre of the 272x480 screen, and one click to run
        // Pressed, Moved, Released, then nothing.
        Assert.Equal(136, t.Position.X, 1);
        Assert.Equal(240, t.Position.Y, 1);
        Assert.Equal(TouchLocationState.Moved, Assert.Single(Frame()).State);
        Assert.Equal(TouchLocationState.Released, Assert.Single(Frame()).State);
        Assert.Empty(Frame());
    }

    [Fact]
    public void AClickOutsideTheScreenIsNoTouch()
    {
        // The test expects x = 2 to fall in the border left of the centred screen.
        Push(Sdl.MOUSEBUTTONDOWN, 1, 2, 360);
        Assert.Empty(Frame());
    }

    [Fact]
    public void TheBackKeyTapsTheBackPointForFourFrames()
    {
        Push(Sdl.KEYDOWN, Sdl.SDL_Scancode.Backspace);
        var t = Assert.Single(Frame());
        Assert.Equal((TouchLocationState.Pressed, new Vector2(14, 452)), (t.State, t.Position));
        Frame(); Frame(); Frame();
        Assert.Equal(TouchLocationState.Released, Assert.Single(Frame()).State);
    }

    [Fact]
    public void EscapePausesInARaceAndResumesWhenPaused()
    {
        Pc.CurrentState = "StateRace";
        Push(Sdl.KEYDOWN, Sdl.SDL_Scancode.Escape);
        Assert.Equal(new Vector2(22, 454), Assert.Single(Frame()).Position);
        Pc.CurrentState = "StatePause";
        // Four frames let the first tap end before Escape is pressed again while paused.
        Frame(); Frame(); Frame(); Frame();
        Push(Sdl.KEYDOWN, Sdl.SDL_Scancode.Escape);
        Assert.Equal(new Vector2(60, 200), Assert.Single(Frame()).Position);
    }

    [Fact]
    public void HeldArrowKeysSteerPressGasAndReachTheKeyboard()
    {
        Pc.CurrentState = "StateRace";
        Hold(Sdl.SDL_Scancode.Up, 1); Hold(Sdl.SDL_Scancode.Left, 1);
        try
        {
            var t = Assert.Single(Frame());
            Assert.Equal(new Vector2(197, 65), t.Position);
            // Steering is expected to grow by 0.12 a frame while Left is held and drop to 0 the
            // frame after release.
            Assert.Equal(-0.12f, PcInput.Steer, 3);
            Frame();
            Assert.Equal(-0.24f, PcInput.Steer, 3);
            Assert.True(Accelerometer.GetState().Acceleration.Y < 0);
            var k = PcInput.KeyboardXna();
            Assert.True(k.IsKeyDown(Keys.Up) && k.IsKeyDown(Keys.Left) && !k.IsKeyDown(Keys.Down));
        }
        finally { Hold(Sdl.SDL_Scancode.Up, 0); Hold(Sdl.SDL_Scancode.Left, 0); }
        Frame();
        Assert.Equal(0f, PcInput.Steer);
    }
}

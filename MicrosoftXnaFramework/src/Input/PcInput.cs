/*
 * Each frame, Update polls SDL game controllers, the keyboard and the mouse once per frame number
 * and rebuilds three cached outputs: a steering value, a synthetic accelerometer vector and a list
 * of touch locations. Init subscribes to raw SDL events and records short presses as flags or
 * frame counters, so a click or key tap that starts and ends between two polls still reaches
 * Update. Touches come from three sources: fixed zones with stable ids (through Zone), a
 * controller-driven menu pointer (MenuPointer), and the mouse with a new id per press. Accel,
 * Touches and Steer only return what the latest Update stored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.PcPort;
using static Microsoft.Xna.Framework.PcPort.Sdl;

namespace Microsoft.Xna.Framework.Input;

/// <summary>
/// Raw device access through SDL, mapped onto the game's touch, tilt and keyboard input.
/// </summary>
public static class PcInput
{
    /// <summary>
    /// Open controller handles. Axis and Btn merge input across all of them, and RefreshControllers
    /// closes and replaces the whole set.
    /// </summary>
    private static readonly List<nint> _pads = new();
    /// <summary>
    /// Update returns early when given the frame number it last processed, so several callers in
    /// one frame poll the devices once.
    /// </summary>
    static int _frame = -1;
    static float _steer;
    /// <summary>
    /// Ramped keyboard and d-pad steering, carried from frame to frame so Update can step it
    /// towards its target.
    /// </summary>
    static float _keySteer;
    /// <summary>
    /// Starts at (1, 0, 0), the same vector Update builds for zero steer (g = 0 gives z = 1).
    /// </summary>
    static Vector3 _accel = new(1f, 0f, 0f);
    static TouchLocation[] _touches = Array.Empty<TouchLocation>();
    /// <summary>
    /// Down state of each zone id on the previous Update, which lets Zone tell Pressed, Moved and
    /// Released apart.
    /// </summary>
    static readonly Dictionary<int, (Vector2 p, bool down)> _prev = new();
    static bool _mouseWasDown;
    /// <summary>
    /// Raised on each mouse press, so every press is a touch with a new id.
    /// </summary>
    static int _mouseId = 1;
    /// <summary>
    /// Set by the raw event handler and consumed by Update, together with the position in
    /// _clickPos.
    /// </summary>
    static bool _clickQueued;
    static (int, int) _clickPos;
    /// <summary>
    /// Frames left during which a Return key-down counts as held. It is set to 3 and counted down
    /// in MenuPointer.
    /// </summary>
    static int _enterHold;
    /// <summary>
    /// Frames left during which a queued click is forced down even if the button is already up.
    /// </summary>
    static int _holdFrames;
    static bool _escQueued;

    // Fixed touch zones in screen coordinates.
    static readonly Vector2 GasPoint = new(197, 65);
    static readonly Vector2 BrakePoint = new(197, 425);
    static readonly Vector2 EBrakePoint = new(197, 305);

    // Menu pointer in landscape coordinates.
    static Vector2 _ptr = new(240, 136);
    /// <summary>
    /// Pointer touch id. It starts far from the zone ids and is raised on each new press.
    /// </summary>
    static int _ptrId = 5000;
    static bool _ptrWasDown;
    static readonly Stopwatch _ptrClock = Stopwatch.StartNew();
    static bool _startWas;
    /// <summary>
    /// The pointer stays hidden until stick, d-pad or select input arrives, and it is switched off
    /// again in a race.
    /// </summary>
    static bool _ptrActive;
    /// <summary>
    /// Clock time of the last active pointer frame, used for movement delta time.
    /// </summary>
    static double _ptrLast;

    /// <summary>
    /// Zone ids key the _prev table, so each zone must keep a distinct id.
    /// </summary>
    const int IdGas = 101, IdBrake = 102, IdEBrake = 103, IdMouse = 1;
    const int IdStartTap = 104, IdBackTap = 105;
    static readonly Vector2 ResumePoint = new(60, 200);
    static readonly Vector2 BackPoint = new(14, 452);
    static readonly Vector2 PausePoint = new(22, 454);
    static bool _backWas;
    /// <summary>
    /// Frames left of a synthetic tap at PausePoint or BackPoint. They are set to 4 and counted
    /// down after each Zone call.
    /// </summary>
    static int _startHold, _backHold;
    static int _resumeHold;
    const int IdResumeTap = 106;

    /// <summary>
    /// Must run once so the event flags get set. Key events with keyRepeat != 0 are ignored, so OS
    /// auto-repeat never retriggers a tap.
    /// </summary>
    public static void Init()
    {
        RefreshControllers();
        Pc.RawEvent += e =>
        {
            // The position is stored because the button may already be released by the time Update
            // reads the mouse state.
            if (e.type == Sdl.SDL_EventType.MouseButtonDown && e.mouseButton == 1) { _clickQueued = true; _clickPos = (e.mouseX, e.mouseY); }
            if (e.type == Sdl.SDL_EventType.KeyDown && e.keyRepeat == 0 && e.scancode == Sdl.SDL_Scancode.Return) _enterHold = 3;
            if (e.type == Sdl.SDL_EventType.KeyDown && e.keyRepeat == 0 && e.scancode == Sdl.SDL_Scancode.Escape) _escQueued = true; // mid-race pause
            if (e.type == Sdl.SDL_EventType.KeyDown && e.keyRepeat == 0 && e.scancode == Sdl.SDL_Scancode.Backspace) _backHold = 4;
        };
    }

    /// <summary>
    /// Closes every handle before reopening, so calling this again after controllers are plugged in
    /// or removed leaves one handle per device. Only indices SDL reports as game controllers are
    /// opened, and a zero handle from a failed open is skipped.
    /// </summary>
    public static void RefreshControllers()
    {
        foreach (var d in _pads) Sdl.SDL_GameControllerClose(d);
        _pads.Clear();
        for (int i = 0; i < Sdl.SDL_NumJoysticks(); i++)
            if (Sdl.SDL_IsGameController(i) != 0)
            {
                var d = Sdl.SDL_GameControllerOpen(i);
                if (d != nint.Zero) _pads.Add(d);
            }
    }

    /// <summary>
    /// Reads SDL's keyboard state array. A null array or a scancode at or beyond its length counts
    /// as not held.
    /// </summary>
    public static unsafe bool KeyHeld(int sc)
    {
        byte* k = Sdl.SDL_GetKeyboardState(out int n);
        return k != null && sc < n && k[sc] != 0;
    }

    /// <summary>
    /// Returns the reading with the largest magnitude across pads, so an idle pad cannot mask an
    /// active one (pads at 0.2 and -0.7 give -0.7), or 0 with no pads. The clamp matters because
    /// the raw minimum divided by 32767 falls just below -1.
    /// </summary>
    static float Axis(Sdl.Axis a)
    {
        float best = 0f;
        foreach (var d in _pads)
        {
            float v = Sdl.SDL_GameControllerGetAxis(d, a) / 32767f;
            if (MathF.Abs(v) > MathF.Abs(best)) best = v;
        }
        return MathHelper.Clamp(best, -1f, 1f);
    }

    /// <summary>
    /// True when any open pad has the button down, false when there are no pads.
    /// </summary>
    static bool Btn(Sdl.Button b)
    {
        foreach (var d in _pads) if (Sdl.SDL_GameControllerGetButton(d, b) != 0) return true;
        return false;
    }

    public static bool AnyPadButton(Sdl.Button b) => Btn(b);

    /// <summary>
    /// The order below matters: steering and Accel first, then the pointer, then the resume, pause
    /// and back taps, then the driving zones, and finally the mouse.
    /// </summary>
    public static void Update(int frame)
    {
        if (_frame == frame) return;
        _frame = frame;
        var cfg = Pc.Config;

        // If InRace throws, this frame is treated as outside a race.
        bool inRace = false; try { inRace = Pc.InRace(); } catch { }
        // The stick steers only in a race; elsewhere it moves the menu pointer.
        float x = inRace ? Axis(Sdl.Axis.LeftX) : 0f;
        if (cfg.TiltMode)
        {
            float tilt = Axis(Sdl.Axis.RightX); // gravity axis stands in for the accelerometer
            // In tilt mode, whichever of the two sticks is pushed further wins.
            if (MathF.Abs(tilt) > MathF.Abs(x)) x = tilt;
        }
        // Rescales so output runs from 0 at the deadzone edge to 1 at full deflection: with
        // deadzone 0.2, an input of 0.6 becomes (0.6 - 0.2) / 0.8 = 0.5.
        if (MathF.Abs(x) < cfg.SteerDeadzone) x = 0;
        else x = MathF.Sign(x) * (MathF.Abs(x) - cfg.SteerDeadzone) / (1 - cfg.SteerDeadzone);

        // Keyboard or d-pad steering ramps towards its target so holding a key does not snap the wheel, and releases when nothing is held.
        float kb = 0;
        // Keys and d-pad add up. Left and right together give 0, which counts as nothing held and
        // resets the ramp. Two sources on one side give -2 or 2, which is clamped to full.
        if (KeyHeld(SDL_Scancode.Left) || KeyHeld(SDL_Scancode.A)) kb -= 1;
        if (KeyHeld(SDL_Scancode.Right) || KeyHeld(SDL_Scancode.D)) kb += 1;
        if (Btn(Sdl.Button.DPadLeft)) kb -= 1;
        if (Btn(Sdl.Button.DPadRight)) kb += 1;
        if (kb != 0)
        {
            float target = MathHelper.Clamp(kb, -1, 1);
            // Steps by at most 0.12 per Update, so from 0 it reaches full lock on the ninth frame.
            // Reversing from 1 to -1 passes through 0 over about 17 frames.
            _keySteer += MathF.Sign(target - _keySteer) * MathF.Min(MathF.Abs(target - _keySteer), 0.12f);
            // Any held steering key overrides the stick completely.
            x = _keySteer;
        }
        else _keySteer = 0;

        _steer = MathHelper.Clamp(x * cfg.SteerSensitivity, -1, 1) * (cfg.InvertSteer ? -1 : 1);

        // Target lateral g: sine of the tilt angle in tilt mode, inverted steer curve otherwise.
        float g = cfg.TiltMode
            ? MathF.Sin(_steer * MathHelper.ToRadians(cfg.MaxTiltDegrees))
            : MathF.Sign(_steer) * InvertSteerCurve(MathF.Abs(_steer));
        // Makes (z, g) unit length: g = 0.6 gives z = 0.8. At full steer outside tilt mode,
        // InvertSteerCurve(1) is about 0.7, which gives z about 0.71.
        float z = MathF.Sqrt(MathF.Max(0, 1 - g * g));
        // The first component never drops below 0.5, and the third is always 0.
        _accel = new Vector3(MathF.Max(z, 0.5f), g, 0);

        var list = new List<TouchLocation>();
        MenuPointer(list, inRace);
        // In a race, a held Escape key counts as Start.
        bool start = Btn(Sdl.Button.Start) || (inRace && KeyHeld(SDL_Scancode.Escape));
        // A rising edge of Start, or a queued Escape, while paused gives a four-frame tap at
        // ResumePoint.
        if (Pc.CurrentState == "StatePause" && ((start && !_startWas) || _escQueued)) _resumeHold = 4; // Esc/Start resumes the game
        Zone(list, IdResumeTap, ResumePoint, _resumeHold > 0);
        if (_resumeHold > 0) _resumeHold--;
        if (inRace && ((start && !_startWas) || _escQueued)) _startHold = 4; // edge-triggered: a polled hold fired every frame while Start stayed down
        // Cleared only after both checks, so one Escape press feeds both the resume and pause
        // taps, and only in this frame.
        _escQueued = false;
        Zone(list, IdStartTap, PausePoint, _startHold > 0);
        if (_startHold > 0) _startHold--;
        // Stored after both edge checks, so each check compares against the previous frame.
        _startWas = start;
        // Edge-triggered like Start, so a held B or Backspace fires only once.
        bool bk = !inRace && (Btn(Sdl.Button.B) || KeyHeld(SDL_Scancode.Backspace));
        if (bk && !_backWas) _backHold = 4;
        Zone(list, IdBackTap, BackPoint, _backHold > 0);
        if (_backHold > 0) _backHold--;
        _backWas = bk;

        // A accelerates only in a race; outside it, A is the pointer's select.
        bool padAccel = inRace && Btn(Sdl.Button.A);
        // An analog trigger and digital keys combine by maximum. The gas and brake zones press
        // only above 0.3.
        float gas = MathF.Max(Axis(Sdl.Axis.TriggerRight), (KeyHeld(SDL_Scancode.Up) || KeyHeld(SDL_Scancode.W) || padAccel) ? 1f : 0f);
        float brake = MathF.Max(Axis(Sdl.Axis.TriggerLeft), (KeyHeld(SDL_Scancode.Down) || KeyHeld(SDL_Scancode.S) || Btn(Sdl.Button.X)) ? 1f : 0f);
        // B is both e-brake and back, but the back tap is computed only outside a race and the
        // e-brake zone presses only inside one.
        bool eb = KeyHeld(SDL_Scancode.Space) || Btn(Sdl.Button.B) || Btn(Sdl.Button.RightShoulder);

        Zone(list, IdGas, GasPoint, inRace && gas > 0.3f);
        Zone(list, IdBrake, BrakePoint, inRace && brake > 0.3f);
        Zone(list, IdEBrake, EBrakePoint, inRace && eb);

        // Bit 1 of the SDL mouse state is the left button.
        bool down = (Sdl.SDL_GetMouseState(out int wx, out int wy) & 1) != 0;
        // A queued click forces two frames of down. Here the counter is set to 2, and the next
        // line drops it to 1 in the same frame; it reaches 0 on the next frame. So even a click
        // shorter than one poll yields Pressed, Moved and then Released.
        if (_clickQueued) { _clickQueued = false; _holdFrames = 2; if (!down) { wx = _clickPos.Item1; wy = _clickPos.Item2; } }
        if (_holdFrames > 0) { _holdFrames--; if (!down) { down = true; wx = _clickPos.Item1; wy = _clickPos.Item2; } }
        bool mapped = Pc.WindowToScreen(wx, wy, out var p);
        // Clamps to the 272 by 480 portrait screen.
        p = new Vector2(MathHelper.Clamp(p.X, 0, 271), MathHelper.Clamp(p.Y, 0, 479));
        // A press must start inside the mapped area, but a drag already in progress continues
        // outside it.
        if (down && (mapped || _mouseWasDown))
        {
            if (!_mouseWasDown)
            {
                _mouseId++;
                if (Pc.Config.Get("log_touch") == "1") Pc.Log($"touch down at window ({wx},{wy}) -> screen {p}");
            }
            list.Add(new TouchLocation(_mouseId, _mouseWasDown ? TouchLocationState.Moved : TouchLocationState.Pressed, p, 1f));
            _mouseWasDown = true;
        }
        else if (_mouseWasDown)
        {
            list.Add(new TouchLocation(_mouseId, TouchLocationState.Released, p, 0));
            _mouseWasDown = false;
        }

        // Replaces the snapshot that Touches hands out until the next Update.
        _touches = list.ToArray();
    }

    // Landscape pointer (480x272) to raw portrait screen coordinates: raw = (y, 480 - x).
    static Vector2 LandscapeToRaw(Vector2 l) => new(l.Y, 480 - l.X);

    // Stick, d-pad and (outside a race) arrow keys move an on-screen pointer; A or Enter taps.
    static void MenuPointer(List<TouchLocation> list, bool inRace)
    {
        float nx = Axis(Sdl.Axis.LeftX), ny = Axis(Sdl.Axis.LeftY);
        // A flat 0.15 deadzone without rescaling; the d-pad and keys below override it with a
        // fixed 0.6.
        if (MathF.Abs(nx) < 0.15f) nx = 0;
        if (MathF.Abs(ny) < 0.15f) ny = 0;
        if (Btn(Sdl.Button.DPadLeft)) nx = -0.6f;
        if (Btn(Sdl.Button.DPadRight)) nx = 0.6f;
        if (Btn(Sdl.Button.DPadUp)) ny = -0.6f;
        if (Btn(Sdl.Button.DPadDown)) ny = 0.6f;
        if (!inRace)
        {
            // Arrow keys move the pointer only outside a race, since in a race they steer.
            if (KeyHeld(SDL_Scancode.Left)) nx = -0.6f;
            if (KeyHeld(SDL_Scancode.Right)) nx = 0.6f;
            if (KeyHeld(SDL_Scancode.Up)) ny = -0.6f;
            if (KeyHeld(SDL_Scancode.Down)) ny = 0.6f;
        }
        // Return counts when it is held, or for three frames after a key-down event, so a quick
        // tap is not missed.
        bool enter = (KeyHeld(SDL_Scancode.Return) || _enterHold > 0) && !KeyHeld(SDL_Scancode.LeftAlt) && !KeyHeld(SDL_Scancode.RightAlt); // Alt+Return toggles fullscreen
        if (_enterHold > 0) _enterHold--;
        bool sel = Btn(Sdl.Button.A) || (!inRace && enter);
        // In a race, the pointer is hidden and any pointer touch still down is released before
        // returning.
        if (inRace) { _ptrActive = false; Pc.SetCursor(false, default); if (_ptrWasDown) { list.Add(new TouchLocation(_ptrId, TouchLocationState.Released, LandscapeToRaw(_ptr), 0)); _ptrWasDown = false; } return; }

        if (nx != 0 || ny != 0 || sel) _ptrActive = true;
        // Once active, the pointer stays active until a race starts.
        if (!_ptrActive) { Pc.SetCursor(false, default); return; }
        double now = _ptrClock.Elapsed.TotalSeconds;
        // Clamped to 0.1 s, so the first active frame, or any long stall, moves the pointer no
        // more than one tenth of a second's worth.
        float dt = (float)Math.Clamp(now - _ptrLast, 0, 0.1); _ptrLast = now;
        float speed = 300f * dt;
        // Movement follows the square of the input, keeping its sign: full stick moves at 300 per
        // second, and the d-pad's 0.6 moves at 0.36 × 300 = 108 per second. Position is clamped to
        // the 480 by 272 landscape area.
        _ptr.X = MathHelper.Clamp(_ptr.X + MathF.Sign(nx) * nx * nx * speed, 0, 479);
        _ptr.Y = MathHelper.Clamp(_ptr.Y + MathF.Sign(ny) * ny * ny * speed, 0, 271);
        Vector2 raw = LandscapeToRaw(_ptr);
        Pc.SetCursor(true, raw);
        if (sel)
        {
            // A new id on each press, as for the mouse.
            if (!_ptrWasDown) { _ptrId++; if (Pc.Config.Get("log_touch") == "1") Pc.Log($"pointer tap at landscape {_ptr} raw {raw}"); }
            list.Add(new TouchLocation(_ptrId, _ptrWasDown ? TouchLocationState.Moved : TouchLocationState.Pressed, raw, 1f));
            _ptrWasDown = true;
        }
        else if (_ptrWasDown)
        {
            list.Add(new TouchLocation(_ptrId, TouchLocationState.Released, raw, 0));
            _ptrWasDown = false;
        }
    }

    /// <summary>
    /// Emits Pressed on the first down frame, Moved while held, and Released once after the
    /// release. While up, nothing is emitted.
    /// </summary>
    static void Zone(List<TouchLocation> list, int id, Vector2 p, bool down)
    {
        bool was = _prev.TryGetValue(id, out var e) && e.down;
        if (down) list.Add(new TouchLocation(id, was ? TouchLocationState.Moved : TouchLocationState.Pressed, p, 1f));
        else if (was) list.Add(new TouchLocation(id, TouchLocationState.Released, p, 0));
        _prev[id] = (p, down);
    }

    // The game's steer response curve; InvertSteerCurve finds the input that yields a given steer by bisection.
    static float GameCurve(float y)
    {
        // Inputs up to 0.05 give 0. t1 ramps over inputs 0.05 to 0.35 and t2 over 0.35 to 0.7.
        float lo = MathF.Max(0, y - 0.05f);
        float t1 = MathHelper.Clamp(lo / 0.3f, 0, 1);
        float t2 = MathHelper.Clamp(2 * (lo - 0.3f) / (1 - 0.3f), 0, 1);
        // Rises monotonically: y = 0.35 gives 1 - 0.72 = 0.28, and any y of 0.7 or more gives 1.
        // Bisection in InvertSteerCurve depends on this ordering.
        return (t1 * t1) + (t2 * t2 * t2 - t1 * t1) * 0.72f;
    }

    /// <summary>
    /// Each of the 24 halvings of [0, 1] narrows the range, and hi ends as the smallest tested
    /// input whose curve value reaches the target. For example, 0.28 gives about 0.35, and a target
    /// of 1 or more gives about 0.7.
    /// </summary>
    static float InvertSteerCurve(float target)
    {
        if (target <= 0) return 0;
        float lo = 0, hi = 1;
        for (int i = 0; i < 24; i++)
        {
            float m = (lo + hi) / 2;
            if (GameCurve(m) < target) lo = m; else hi = m;
        }
        return hi;
    }

    public static Vector3 Accel() => _accel;
    public static TouchCollection Touches() => new(_touches);
    public static float Steer => _steer;

    public static unsafe KeyboardState KeyboardXna()
    {
        byte* k = Sdl.SDL_GetKeyboardState(out _);
        var l = new List<Keys>();
        if (k != null)
        {
            // SDL scancodes 4 to 29 are the letters A to Z, and XNA's Keys A to Z are consecutive,
            // so one offset covers all 26 letters. Only the keys listed here are ever reported.
            for (int i = 0; i < 26; i++) if (k[4 + i] != 0) l.Add(Keys.A + i);
            if (k[SDL_Scancode.Escape] != 0) l.Add(Keys.Escape);
            if (k[SDL_Scancode.Return] != 0) l.Add(Keys.Enter);
            if (k[SDL_Scancode.Space] != 0) l.Add(Keys.Space);
            if (k[SDL_Scancode.Left] != 0) l.Add(Keys.Left);
            if (k[SDL_Scancode.Right] != 0) l.Add(Keys.Right);
            if (k[SDL_Scancode.Up] != 0) l.Add(Keys.Up);
            if (k[SDL_Scancode.Down] != 0) l.Add(Keys.Down);
        }
        return new KeyboardState(l.ToArray());
    }
}

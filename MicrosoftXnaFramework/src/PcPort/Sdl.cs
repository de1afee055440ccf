/*
 * Declares the SDL2 functions, constants and struct layouts the port calls through P/Invoke. They
 * cover window and OpenGL context setup, event polling, keyboard and mouse state, game
 * controllers, timing, audio devices and message boxes. Every import names the library SDL2, and
 * the static constructor installs a resolver that maps that name to the platform's actual file.
 * Constants and enum values copy SDL's own numbers, and the structs copy SDL's memory layouts, so
 * changing any of them breaks the native calls.
 */
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.PcPort;

/// <summary>
/// Minimal SDL2 P/Invoke surface: window, GL context, events, game controller,
/// raw audio device. Only the subset this game touches.
/// </summary>
public static class Sdl
{
    private const string L = "SDL2";

    /// <summary>
    /// SetDllImportResolver covers the whole assembly, so every import named SDL2 in it is resolved
    /// here once this class is initialized.
    /// </summary>
    static Sdl()
    {
        System.Runtime.InteropServices.NativeLibrary.SetDllImportResolver(typeof(Sdl).Assembly, (name, asm, path) =>
        {
            // Returning IntPtr.Zero hands any other library name back to the runtime's default
            // probing.
            if (name != L) return IntPtr.Zero;
            // Candidates are tried in order and the first that loads wins: the bare name, the
            // Windows file, the versioned and unversioned Linux names, then the macOS file.
            foreach (var n in new[] { L, "SDL2.dll", "libSDL2-2.0.so.0", "libSDL2.so", "libSDL2-2.0.0.dylib" })
                if (System.Runtime.InteropServices.NativeLibrary.TryLoad(n, asm, path, out var h)) return h;
            return IntPtr.Zero;
        });
    }

    /// <summary>
    /// SDL_GetError returns a pointer to a UTF-8 C string, which is copied here into a managed
    /// string.
    /// </summary>
    public static string GetError() => Marshal.PtrToStringUTF8(SDL_GetError());
    /// <summary>
    /// Loads the library on each get from a shorter list than the resolver, with no macOS file
    /// name, and returns IntPtr.Zero if none loads.
    /// </summary>
    public static IntPtr Handle
    {
        get
        {
            foreach (var n in new[] { L, "SDL2.dll", "libSDL2-2.0.so.0" })
                if (System.Runtime.InteropServices.NativeLibrary.TryLoad(n, typeof(Sdl).Assembly, null, out var h)) return h;
            return IntPtr.Zero;
        }
    }

    // ---- subsystems / window ----
    public const uint INIT_TIMER = 0x1, INIT_AUDIO = 0x10, INIT_VIDEO = 0x20, INIT_JOYSTICK = 0x200,
                      INIT_HAPTIC = 0x1000, INIT_GAMECONTROLLER = 0x2000, INIT_EVENTS = 0x4000;
    /// <summary>
    /// WINDOW_FULLSCREEN_DESKTOP is 0x1000 plus the WINDOW_FULLSCREEN bit, so a test of flags &amp;
    /// WINDOW_FULLSCREEN also matches desktop fullscreen.
    /// </summary>
    public const uint WINDOW_FULLSCREEN = 0x1, WINDOW_OPENGL = 0x2, WINDOW_SHOWN = 0x4,
                      WINDOW_RESIZABLE = 0x20, WINDOW_ALLOW_HIGHDPI = 0x2000, WINDOW_FULLSCREEN_DESKTOP = 0x1001;
    /// <summary>
    /// SDL's centered-position mask with display 0 in the low bits.
    /// </summary>
    public const int  WINDOWPOS_CENTERED = 0x2FFF0000;

    /// <summary>
    /// Flags are OR'd from the INIT_ constants. SDL returns 0 on success and a negative value on
    /// failure.
    /// </summary>
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern int SDL_Init(uint flags);
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern void SDL_Quit();
    /// <summary>
    /// Returns the SDL modifier-key bitmask as an int.
    /// </summary>
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern int SDL_GetModState();

    /// <summary>
    /// Field order and types follow SDL_DisplayMode, so the native call can fill it in place.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DisplayMode
    {
        public uint format; public int w, h, refresh_rate; public IntPtr driverdata;
    }
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern int SDL_GetDesktopDisplayMode(
        int displayIndex, out DisplayMode mode);
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern int SDL_GetWindowDisplayIndex(IntPtr window);
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern IntPtr SDL_GetError();
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern int SDL_SetHint([MarshalAs(UnmanagedType.LPUTF8Str)] string name, [MarshalAs(UnmanagedType.LPUTF8Str)] string value);

    /// <summary>
    /// Returns IntPtr.Zero on failure, and GetError then gives the reason.
    /// </summary>
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern IntPtr SDL_CreateWindow([MarshalAs(UnmanagedType.LPUTF8Str)] string title, int x, int y, int w, int h, uint flags);
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern void SDL_DestroyWindow(IntPtr w);
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern void SDL_GetWindowSize(IntPtr w, out int x, out int y);
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern void SDL_SetWindowSize(IntPtr w, int x, int y);
    /// <summary>
    /// Takes 0 for windowed, WINDOW_FULLSCREEN or WINDOW_FULLSCREEN_DESKTOP.
    /// </summary>
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern int SDL_SetWindowFullscreen(IntPtr w, uint flags);
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern void SDL_SetWindowTitle(IntPtr w, [MarshalAs(UnmanagedType.LPUTF8Str)] string t);
    /// <summary>
    /// 1 shows the cursor, 0 hides it and -1 only queries the current state.
    /// </summary>
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern int SDL_ShowCursor(int toggle);

    // ---- GL ----
    public enum GLattr { RED_SIZE, GREEN_SIZE, BLUE_SIZE, ALPHA_SIZE, BUFFER_SIZE, DOUBLEBUFFER, DEPTH_SIZE, STENCIL_SIZE, ACCUM_RED_SIZE, ACCUM_GREEN_SIZE, ACCUM_BLUE_SIZE, ACCUM_ALPHA_SIZE, STEREO, MULTISAMPLEBUFFERS, MULTISAMPLESAMPLES, ACCELERATED_VISUAL, RETAINED_BACKING, CONTEXT_MAJOR_VERSION, CONTEXT_MINOR_VERSION, CONTEXT_EGL, CONTEXT_FLAGS, CONTEXT_PROFILE_MASK, SHARE_WITH_CURRENT_CONTEXT, FRAMEBUFFER_SRGB_CAPABLE, CONTEXT_RELEASE_BEHAVIOR }
    /// <summary>
    /// Value for the CONTEXT_PROFILE_MASK attribute.
    /// </summary>
    public const int GL_CONTEXT_PROFILE_COMPATIBILITY = 2;

    /// <summary>
    /// GLattr members take implicit values 0, 1, 2 in SDL's order, so CONTEXT_PROFILE_MASK is 21.
    /// Attributes apply to contexts created afterwards, so set them before SDL_GL_CreateContext.
    /// </summary>
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern int SDL_GL_SetAttribute(GLattr a, int v);
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern IntPtr SDL_GL_CreateContext(IntPtr w);
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern int SDL_GL_MakeCurrent(IntPtr w, IntPtr ctx);
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern void SDL_GL_SwapWindow(IntPtr w);
    /// <summary>
    /// 1 waits for vertical sync, 0 swaps immediately and -1 requests adaptive sync.
    /// </summary>
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern int SDL_GL_SetSwapInterval(int i);
    /// <summary>
    /// Size in pixels, which on a high-DPI window can exceed the size from SDL_GetWindowSize.
    /// </summary>
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern void SDL_GL_GetDrawableSize(IntPtr w, out int x, out int y);

    // ---- events ----
    public const uint QUIT = 0x100, WINDOWEVENT = 0x200, KEYDOWN = 0x300, KEYUP = 0x301,
                      TEXTINPUT = 0x303,
                      MOUSEMOTION = 0x400, MOUSEBUTTONDOWN = 0x401, MOUSEBUTTONUP = 0x402, MOUSEWHEEL = 0x403,
                      CONTROLLERDEVICEADDED = 0x653, CONTROLLERDEVICEREMOVED = 0x654;
    /// <summary>
    /// Compared against Event.windowEvent when type is WINDOWEVENT.
    /// </summary>
    public const byte WINDOWEVENT_SIZE_CHANGED = 6, WINDOWEVENT_FOCUS_GAINED = 12, WINDOWEVENT_FOCUS_LOST = 13, WINDOWEVENT_CLOSE = 14;

    /// <summary>
    /// Sized like SDL_Event, a 56-byte union. Fields at the same offset overlay each other, so only
    /// the fields of the event kind named by type hold meaningful values.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 56)]
    public struct Event
    {
        [FieldOffset(0)]  public uint type;          // SDL_EventType (first 4 bytes of most event structs)
        [FieldOffset(12)] public byte windowEvent;   // SDL_WindowEventID
        /// <summary>
        /// For WINDOWEVENT_SIZE_CHANGED, data1 and data2 carry the new width and height.
        /// </summary>
        [FieldOffset(16)] public int  data1;
        [FieldOffset(20)] public int  data2;
        // key / text
        [FieldOffset(12)] public byte keyState;      // pressed / released
        [FieldOffset(13)] public byte keyRepeat;
        /// <summary>
        /// The keysym starts at offset 16 with its scancode, compared with Sc, then the key symbol
        /// at 20.
        /// </summary>
        [FieldOffset(16)] public int  scancode;
        [FieldOffset(20)] public int  sym;
        // controller
        [FieldOffset(8)]  public int  which;         // instance id / device index
        // mouse
        [FieldOffset(16)] public byte mouseButton;
        /// <summary>
        /// Both motion and button events keep x and y at offsets 20 and 24, so these two fields
        /// serve both kinds.
        /// </summary>
        [FieldOffset(20)] public int  mouseX;
        [FieldOffset(24)] public int  mouseY;
    }
    /// <summary>
    /// Returns 1 when an event was taken from the queue and 0 once it is empty, so callers loop
    /// until 0.
    /// </summary>
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern int SDL_PollEvent(out Event e);
    /// <summary>
    /// Points to SDL's array of n bytes indexed by scancode, where nonzero means held. SDL
    /// refreshes it as events are pumped.
    /// </summary>
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern unsafe byte* SDL_GetKeyboardState(out int n);
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern uint SDL_GetMouseState(out int x, out int y);

    // ---- scancodes ----
    public static class Sc
    {
        /// <summary>
        /// SDL scancodes: letters are contiguous from 4 to 29, so the letter c is A + 2 = 6. Digits
        /// run 1 to 9 then 0 (30 to 39), and F1 to F12 span 58 to 69.
        /// </summary>
        public const int A = 4, Z = 29, N1 = 30, N0 = 39, RETURN = 40, ESCAPE = 41, BACKSPACE = 42, TAB = 43, SPACE = 44,
                         F1 = 58, F12 = 69, RIGHT = 79, LEFT = 80, DOWN = 81, UP = 82,
                         LCTRL = 224, LSHIFT = 225, LALT = 226, RCTRL = 228, RSHIFT = 229, RALT = 230;
    }
    /// <summary>
    /// The scancodes input code names, taken from Sc, under SDL's own name.
    /// </summary>
    public class SDL_Scancode
    {
        public const int A = Sc.A, D = Sc.A + 3, S = Sc.A + 18, W = Sc.A + 22, Return = Sc.RETURN, Escape = Sc.ESCAPE,
                         Backspace = Sc.BACKSPACE, Space = Sc.SPACE, Right = Sc.RIGHT, Left = Sc.LEFT, Down = Sc.DOWN,
                         Up = Sc.UP, LeftAlt = Sc.LALT, RightAlt = Sc.RALT;
    }
    /// <summary>
    /// The event type numbers above under SDL's own names.
    /// </summary>
    public static class SDL_EventType
    {
        public const uint KeyDown = KEYDOWN, MouseButtonDown = MOUSEBUTTONDOWN;
    }

    /// <summary>
    /// Seconds elapsed equal a counter difference divided by SDL_GetPerformanceFrequency.
    /// </summary>
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern ulong SDL_GetPerformanceCounter();
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern ulong SDL_GetPerformanceFrequency();
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern void SDL_Delay(uint ms);

    // ---- game controller ----
    public enum Axis { LeftX, LeftY, RightX, RightY, TriggerLeft, TriggerRight }
    /// <summary>
    /// Axis and Button values follow SDL's controller enums from 0 upward.
    /// </summary>
    public enum Button { A, B, X, Y, Back, Guide, Start, LeftStick, RightStick, LeftShoulder, RightShoulder, DPadUp, DPadDown, DPadLeft, DPadRight }

    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern int SDL_NumJoysticks();
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern int SDL_IsGameController(int i);
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern IntPtr SDL_GameControllerOpen(int i);
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern void SDL_GameControllerClose(IntPtr c);
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern int SDL_GameControllerGetAttached(IntPtr c);
    /// <summary>
    /// Sticks report -32768 to 32767 and triggers 0 to 32767.
    /// </summary>
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern short SDL_GameControllerGetAxis(IntPtr c, Axis a);
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern byte SDL_GameControllerGetButton(IntPtr c, Button b);
    /// <summary>
    /// Motor strengths range 0 to 65535 for ms milliseconds. SDL returns -1 when rumble is
    /// unsupported.
    /// </summary>
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern int SDL_GameControllerRumble(IntPtr c, ushort lo, ushort hi, uint ms);

    // ---- audio ----
    public const ushort AUDIO_F32SYS = 0x8120;

    /// <summary>
    /// device IntPtr.Zero picks the default output. The id returned is 0 on failure, and with
    /// allowed 0 SDL converts to the desired spec itself. The device starts paused until
    /// SDL_PauseAudioDevice(dev, 0).
    /// </summary>
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)]
    public static extern uint SDL_OpenAudioDevice(IntPtr device, int iscapture, ref AudioSpec desired, out AudioSpec obtained, int allowed);
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern void SDL_PauseAudioDevice(uint dev, int pause);
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern void SDL_CloseAudioDevice(uint dev);

    /// <summary>
    /// Mirrors SDL_AudioSpec, where format takes values such as AUDIO_F32SYS (native-endian 32-bit
    /// float) and callback is a native function pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct AudioSpec
    {
        public int freq;
        public ushort format;
        public byte channels, silence;
        public ushort samples, padding;
        public uint size;
        public IntPtr callback, userdata;
    }

    /// <summary>
    /// window may be IntPtr.Zero for a box with no parent.
    /// </summary>
    [DllImport(L, CallingConvention = CallingConvention.Cdecl)] public static extern int SDL_ShowSimpleMessageBox(uint flags,
        [MarshalAs(UnmanagedType.LPUTF8Str)] string title, [MarshalAs(UnmanagedType.LPUTF8Str)] string msg, IntPtr window);
}

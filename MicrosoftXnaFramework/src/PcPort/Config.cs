/*
 * Holds the port's settings and keeps them in a flat key=value ini file. Load first collects every
 * key and value into a case-insensitive dictionary. It then turns the known keys into typed
 * fields; each falls back to the field's starting value when missing or unparseable, and some are
 * clamped to a range. When the file does not exist, Load writes the defaults through Save and
 * returns them, so a first run leaves an editable file behind. Save writes each field in a form
 * Load reads back, with notes after ';' that Load strips.
 */
using System.Globalization;
using Microsoft.Xna.Framework.PcPort;

namespace Microsoft.Xna.Framework.PcPort;

/// <summary>
/// PC port settings, read from an ini file.
/// </summary>
public sealed class Config
{
    // -- rendering -------------------------------------------------------
    //   scale: 0 = auto-match the screen (1080p -> 4, 1440p -> 6, 4K -> 8),
    //   otherwise the factor the PSP framebuffer is multiplied by (480x272 base)
    public int Scale = 0;       // 0 = auto
    public int Anisotropy = 8;  // surface texture filtering, 1 = off
    public int Width = 1280;
    public int Height = 720;
    public bool Fullscreen = false;
    public bool VSync = true;
    public bool Smooth = true;     // linear vs nearest upscale
    public int Rotation = 1;       // 0..3 quarter turns for the portrait framebuffer

    // -- steering --------------------------------------------------------
    public bool TiltMode = false;         // original tilt steering on the right stick/mouse
    public float SteerSensitivity = 1f;
    public float SteerDeadzone = 0.12f;
    public float MaxTiltDegrees = 35f;
    public bool InvertSteer = false;
    public bool CameraTilt = false;        // original camera roll while steering

    // -- misc ------------------------------------------------------------
    public string Language = "";           // blank = use game setting, or en/fr/es
    public int MasterVolume = 100;         // 0-100

    /// <summary>
    /// Raw values by key, filled only by Load. Lookups ignore case, so Scale=2 and scale=2 set the
    /// same key, and a key repeated later in the file overwrites the earlier value.
    /// </summary>
    private readonly Dictionary<string, string> _raw = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Returns the raw string for any key, including keys no field maps, or d when the key is
    /// absent.
    /// </summary>
    public string Get(string k, string? d = null) => _raw.TryGetValue(k, out var v) ? v : d;

    public static Config Load(string path)
    {
        var c = new Config();
        // The local parsers read through Get and use the invariant culture, so steer_deadzone=0.2
        // parses under any system locale, while 0,2 fails and keeps the default.
        int    I(string k, int d) => int.TryParse(c.Get(k), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : d;
        float  F(string k, float d) => float.TryParse(c.Get(k), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : d;
        // A present value counts as true only for 1, true or yes in any case. Anything else, such
        // as on, reads as false, while a missing key keeps the default.
        bool   B(string k, bool d)  => c.Get(k) is { } v ? (v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase) || v.Equals("yes", StringComparison.OrdinalIgnoreCase)) : d;

        if (!File.Exists(path))
        {
            c.Save(path);
            return c;
        }

        foreach (var raw in File.ReadAllLines(path))
        {
            var line = raw.Trim();
            // Bracketed section headers are skipped, so keys from all sections land in one
            // namespace.
            if (line.Length == 0 || line[0] == ';' || line[0] == '#' || line[0] == '[') continue;
            // Cutting at the first ';' drops the notes Save appends after each value.
            var cut = line.IndexOf(';');
            if (cut >= 0) line = line[..cut].Trim();
            var eq = line.IndexOf('=');
            // Splits at the first '=', so a value may itself contain '='. Lines without one are
            // ignored.
            if (eq >= 0) c._raw[line[..eq].Trim()] = line[(eq + 1)..].Trim();
        }

        var scaleV = c.Get("scale");
        // A missing or auto scale becomes 0. Anything else is parsed and clamped, so scale=12
        // gives 8 and an unreadable value gives 0.
        c.Scale           = scaleV is null || scaleV.Equals("auto", StringComparison.OrdinalIgnoreCase) ? 0 : Math.Clamp(I("scale", 0), 0, 8);
        c.Anisotropy      = Math.Clamp(I("anisotropy", c.Anisotropy), 1, 16);
        c.Width           = I("width", c.Width);
        c.Height          = I("height", c.Height);
        c.Fullscreen      = B("fullscreen", c.Fullscreen);
        c.VSync           = B("vsync", c.VSync);
        c.Smooth          = B("smooth", c.Smooth);
        // Masking with 3 wraps the value into 0..3, so rotation=5 gives 1 and -1 gives 3.
        c.Rotation        = I("rotation", c.Rotation) & 3;
        c.TiltMode        = B("tilt_mode", c.TiltMode);
        c.SteerSensitivity= F("steer_sensitivity", c.SteerSensitivity);
        c.SteerDeadzone   = F("steer_deadzone", c.SteerDeadzone);
        c.MaxTiltDegrees  = F("max_tilt_degrees", c.MaxTiltDegrees);
        c.InvertSteer     = B("invert_steer", c.InvertSteer);
        c.CameraTilt      = B("camera_tilt", c.CameraTilt);
        // The ?? keeps Language non-null even though Get's result is typed nullable.
        c.Language        = c.Get("language", c.Language) ?? "";
        c.MasterVolume    = Math.Clamp(I("volume", c.MasterVolume), 0, 100);
        return c;
    }

    public void Save(string path)
    {
        try
        {
            // Scale 0 is written as auto, and floats use the invariant culture, so Load reads
            // every value back unchanged. The empty last entry ends the file with a newline.
            var o = new[]
            {
                "; PGR: Ferrari Edition PC port settings",
                $"scale={(Scale == 0 ? "auto" : Scale.ToString())}         ; 3D and HUD resolution = 480x272 x scale; auto matches your monitor (1080p -> 4, 1440p -> 6, 4K -> 8)",
                $"anisotropy={Anisotropy}       ; texture filtering for surfaces at an angle, 1 = off (original look)",
                $"width={Width}",
                $"height={Height}",
                $"fullscreen={(Fullscreen ? 1 : 0)}       ; borderless fullscreen, aspect preserved (F11 / Alt+Enter toggles)",
                $"vsync={(VSync ? 1 : 0)}",
                $"smooth={(Smooth ? 1 : 0)}           ; 0 = sharp pixels",
                $"rotation={Rotation}         ; 0-3 quarter turns for the portrait framebuffer",
                $"tilt_mode={(TiltMode ? 1 : 0)}        ; 1 = original tilt steering on the right stick / mouse",
                "steer_sensitivity=" + SteerSensitivity.ToString(CultureInfo.InvariantCulture),
                "steer_deadzone="    + SteerDeadzone.ToString(CultureInfo.InvariantCulture),
                "max_tilt_degrees="  + MaxTiltDegrees.ToString(CultureInfo.InvariantCulture),
                $"invert_steer={(InvertSteer ? 1 : 0)}",
                $"camera_tilt={(CameraTilt ? 1 : 0)}       ; 1 = original camera roll when steering (made for a tilting handheld)",
                "language=" + Language + "          ; blank = game setting, or en / fr / es",
                $"volume={MasterVolume}",
                "",
            };
            File.WriteAllText(path, string.Join(Environment.NewLine, o));
        }
        catch { /* read-only install dir, no persistence */ }
    }
}

/*
 * Unit tests for the PC port layer: the INI settings file, case-insensitive path lookup, byte and
 * character helpers, translation from GLSL ES to desktop GLSL, the signed-in gamer and storage
 * selector, the network session calls, and packet writing and reading. The tests build their own
 * inputs in temp files or arrays. Only the gamer test reads the shared `Pc.Config` settings.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.PcPort;
using Xunit;

namespace JalmeRel.Tests;

public class PortTests
{
    [Fact]
    public void ConfigWritesDefaultsWhenMissingAndReadsBackWhatItSaves()
    {
        // A fresh GUID name means the file does not exist yet, so Load has to create it and write
        // the defaults.
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");
        var first = Config.Load(path);
        Assert.True(File.Exists(path));
        Assert.Equal(1280, first.Width);
        Assert.Contains("scale=auto", File.ReadAllText(path));

        // Changes one value of each kind (int, bool, float, string) so the round trip covers each
        // parser.
        first.Scale = 3; first.Fullscreen = true; first.SteerDeadzone = 0.25f; first.Language = "fr"; first.MasterVolume = 40;
        first.Save(path);
        var back = Config.Load(path);
        Assert.Equal((3, true, 0.25f, "fr", 40), (back.Scale, back.Fullscreen, back.SteerDeadzone, back.Language, back.MasterVolume));
        File.Delete(path);
    }

    [Fact]
    public void ConfigClampsWrapsAndKeepsDefaultsForUnreadableValues()
    {
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");
        // Each line tests one rule. The upper-case key still matches. Scale 12 is clamped down to
        // 8. Rotation -1 wraps to 3. "on" is not read as true. "0,2" fails to parse, so the
        // default 0.12 stays. The trailing "; note" is stripped before 300 is clamped to 100. The
        // value is split at the first '=' only, so "Ana=B" is kept whole.
        File.WriteAllText(path, "[video]\nSCALE=12\nrotation=-1\nvsync=on\nsteer_deadzone=0,2\nvolume=300 ; note\nname=Ana=B\n");
        var c = Config.Load(path);
        Assert.Equal((8, 3, false, 0.12f, 100), (c.Scale, c.Rotation, c.VSync, c.SteerDeadzone, c.MasterVolume));
        // Key lookup through Get also ignores case.
        Assert.Equal("Ana=B", c.Get("Name"));
        File.Delete(path);
    }

    [Fact]
    public void PathUtilFindsAFileWrittenInTheWrongCase()
    {
        var dir = Directory.CreateTempSubdirectory();
        Directory.CreateDirectory(Path.Combine(dir.FullName, "Data"));
        File.WriteAllText(Path.Combine(dir.FullName, "Data", "Level.TXT"), "x");
        // Every path segment is given in the wrong case and with backslashes. The result carries
        // the casing found on disk.
        var resolved = PathUtil.Resolve(dir.FullName + "\\data\\level.txt");
        Assert.Equal(Path.Combine(dir.FullName, "Data", "Level.TXT"), resolved);
        dir.Delete(true);
    }

    [Fact]
    public void BlockCopyForwardSpreadsOverlappingBytesAndCopiesOthersNormally()
    {
        var b = new byte[] { 1, 2, 3, 4 };
        // The target lies one byte ahead of the source and the bytes are copied forward one at a
        // time, so each byte copied is read again: b[1]=b[0]=1, then b[2]=b[1]=1, then
        // b[3]=b[2]=1.
        Compat.BlockCopyForward(b, 0, b, 1, 3);
        Assert.Equal(new byte[] { 1, 1, 1, 1 }, b);

        var c = new byte[] { 1, 2, 3, 4 };
        // When the target lies before the source the result is an ordinary copy: c[0]=2, c[1]=3,
        // c[2]=4, and c[3] keeps its 4.
        Compat.BlockCopyForward(c, 1, c, 0, 3);
        Assert.Equal(new byte[] { 2, 3, 4, 4 }, c);
    }

    [Fact]
    public void CaseMappingStaysBelowU0100()
    {
        Assert.Equal('A', Compat.ToUpper('a'));
        // The upper-case form of U+00FF lies above U+00FF, so the character is returned unchanged.
        // U+00C9 lowers to U+00E9 within the range.
        Assert.Equal('\u00ff', Compat.ToUpper('\u00ff'));
        Assert.Equal('\u00e9', Compat.ToLower('\u00c9'));
    }

    [Fact]
    public void GlslTranslatesAVertexAndAFragmentShader()
    {
        // The second argument is false here and true for the fragment shader below.
        var vs = Glsl.Translate(
            "precision mediump float;\nattribute vec4 a_pos;\nuniform mat4 u_mvp;\nvarying vec2 v_uv;\n" +
            "void main() { v_uv = a_pos.xy; gl_Position = u_mvp * a_pos; }\n", false);
        // The output gains a desktop version line and loses the ES precision statement.
        Assert.Contains("#version 120", vs);
        Assert.DoesNotContain("precision", vs);
        Assert.Contains("gl_Position", vs);

        var fs = Glsl.Translate(
            "precision mediump float;\nvarying vec2 v_uv;\nuniform sampler2D u_tex;\n" +
            "void main() { vec3 c = texture2D(u_tex, v_uv); float k = 2; gl_FragColor = vec4(c * k, 1.0); }\n", true);
        // A vec4 sample assigned to a vec3 gets an .xyz swizzle, and an int literal assigned to a
        // float is wrapped in float().
        Assert.Contains("texture2D(u_tex, v_uv).xyz", fs);
        Assert.Contains("float k = float(2)", fs);
    }

    [Fact]
    public void SignedInGamerIsNamedFromSettingsAndStorageSelectorCallsBack()
    {
        // Player one's gamertag comes from the "name" setting, with "Player" as the fallback. No
        // second gamer is signed in.
        Assert.Equal(Pc.Config.Get("name", "Player"), Gamer.SignedInGamers[PlayerIndex.One].Gamertag);
        Assert.Null(Gamer.SignedInGamers[PlayerIndex.Two]);

        IAsyncResult? seen = null;
        // The selector finishes at once: the callback receives the same result object before Begin
        // returns, and the state passed in comes back as AsyncState.
        var r = Guide.BeginShowStorageDeviceSelector(a => seen = a, "state");
        Assert.Same(r, seen);
        Assert.Equal("state", r.AsyncState);
        Assert.NotNull(Guide.EndShowStorageDeviceSelector(r));
    }

    [Fact]
    public void NetworkSessionCallsThrowNetworkNotAvailable()
    {
        // Begin and End calls alike throw. The exception derives from NetworkException, so code
        // that catches the base type also catches it.
        Assert.Throws<NetworkNotAvailableException>(() => NetworkSession.BeginCreate(NetworkSessionType.SystemLink, 1, 4, 0, null!, null!, null!));
        Assert.Throws<NetworkNotAvailableException>(() => NetworkSession.BeginFind(NetworkSessionType.SystemLink, 1, null!, null!, null!));
        var e = Assert.Throws<NetworkNotAvailableException>(() => NetworkSession.EndJoin(null!));
        Assert.IsAssignableFrom<NetworkException>(e);
    }

    [Fact]
    public void PacketWriterAndReaderRoundTrip()
    {
        var w = new PacketWriter();
        w.Write(new Vector2(1, 2)); w.Write(new Vector3(3, 4, 5)); w.Write(new Vector4(6, 7, 8, 9));
        w.Write(new Quaternion(1, 0, 0, 1)); w.Write(Matrix.CreateTranslation(1, 2, 3)); w.Write(42);
        // 4 bytes per float: 2+3+4+4 floats, then a 16-float matrix, then a 4-byte int, 120 bytes
        // in all.
        Assert.Equal(8 + 12 + 16 + 16 + 64 + 4, w.Length);

        var r = new PacketReader();
        ((MemoryStream)w.BaseStream).WriteTo(r.BaseStream);
        // The copy leaves the reader's stream at its end, so it is rewound before reading.
        r.Position = 0;
        Assert.Equal(new Vector2(1, 2), r.ReadVector2());
        Assert.Equal(new Vector3(3, 4, 5), r.ReadVector3());
        Assert.Equal(new Vector4(6, 7, 8, 9), r.ReadVector4());
        Assert.Equal(new Quaternion(1, 0, 0, 1), r.ReadQuaternion());
        // Skips the first three matrix rows. The translation sits in the fourth row's first three
        // floats, and the fourth row's last float is skipped after it.
        for (int i = 0; i < 12; i++) r.ReadSingle();
        Assert.Equal(new Vector3(1, 2, 3), new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()));
        r.ReadSingle();
        Assert.Equal(42, r.ReadInt32());
    }
}

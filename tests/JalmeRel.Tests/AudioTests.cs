/*
 * Checks the port's audio path: WAV bytes built in memory go through SoundEffect.FromStream,
 * instances are played into the static Mixer, and the Mixer's private SDL callback is called
 * directly so its float output can be read back. The last test instead opens a real device on
 * SDL's disk driver and reads the file it writes. Each test mixes past its sounds' ends or stops
 * them, leaving no voice playing.
 */
extern alias port;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Audio;
using Xunit;
using Mixer = port::Microsoft.Xna.Framework.Audio.Mixer;
using PortSoundEffect = port::Microsoft.Xna.Framework.Audio.SoundEffect;

namespace JalmeRel.Tests;

public unsafe class AudioTests
{
    /// <summary>
    /// Builds a minimal RIFF WAVE with one fmt chunk (16 bytes plus any extension) and one data
    /// chunk; the RIFF size stays 0 because FromStream reads past it unchecked.
    /// </summary>
    static byte[] Wav(int tag, int channels, int rate, int blockAlign, int bits, byte[] extra, byte[] data)
    {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write("RIFF"u8); w.Write(0); w.Write("WAVE"u8);
        w.Write("fmt "u8); w.Write(16 + extra.Length);
        w.Write((short)tag); w.Write((short)channels); w.Write(rate); w.Write(rate * blockAlign); w.Write((short)blockAlign); w.Write((short)bits); w.Write(extra);
        w.Write("data"u8); w.Write(data.Length); w.Write(data);
        return ms.ToArray();
    }

    static byte[] Pcm16(params short[] s) { var b = new byte[s.Length * 2]; Buffer.BlockCopy(s, 0, b, 0, b.Length); return b; }

    /// <summary>Runs the Mixer's SDL callback over a buffer of the given number of stereo frames.</summary>
    static float[] Mix(int frames)
    {
        // Callback is private, so its function pointer is taken by reflection and called as the
        // unmanaged SDL callback with null userdata and the buffer length in bytes, 4 per float.
        var fp = (delegate* unmanaged<IntPtr, byte*, int, void>)typeof(Mixer).GetMethod("Callback", BindingFlags.NonPublic | BindingFlags.Static)!.MethodHandle.GetFunctionPointer();
        var o = new float[frames * 2];
        fixed (float* p = o) fp(IntPtr.Zero, (byte*)p, o.Length * 4);
        return o;
    }

    [Fact]
    public void PcmWavIsMixedAtItsVolumeAndPanAndAOneShotStopsAtItsEnd()
    {
        var fx = PortSoundEffect.FromStream(new MemoryStream(Wav(1, 1, 44100, 2, 16, [], Pcm16(Enumerable.Repeat((short)16384, 40).ToArray()))));
        var v = fx.CreateInstance();
        // 40 mono frames of 16384, half of full scale; at volume 0.5 and pan 0.5 the test expects
        // 0.125 left and 0.25 right, and the voice still playing after 30 frames.
        v.Volume = 0.5f; v.Pan = 0.5f;
        v.Play();
        var o = Mix(30);
        Assert.Equal(0.125f, o[0], 3);
        Assert.Equal(0.25f, o[1], 3);
        Assert.Equal(SoundState.Playing, v.State);

        // The next 30 frames run past frame 40, so the one-shot should stop with silence at the
        // buffer's tail.
        o = Mix(30);
        Assert.Equal(SoundState.Stopped, v.State);
        Assert.Equal(0f, o[^1]);
    }

    [Fact]
    public void ALoopedInstanceWrapsAtItsLoop()
    {
        // Eight mono frames of 0 to 7000 from 16 bytes at offset 0, looped from start 2 with
        // length 4; scaling the left output by 32768/1000 gives sample units, where the test
        // expects frame 4 to wrap back to frame 2.
        var fx = new PortSoundEffect(Pcm16(0, 1000, 2000, 3000, 4000, 5000, 6000, 7000), 0, 16, 44100, AudioChannels.Mono, 2, 4);
        var v = fx.CreateInstance();
        v.IsLooped = true;
        v.Play();
        var left = Mix(9).Where((_, i) => i % 2 == 0).Select(x => (int)MathF.Round(x * 32768 / 1000)).ToArray();
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 2, 3, 4, 2 }, left);
        Assert.Equal(SoundState.Playing, v.State);
        v.Stop();
        Mix(1);
    }

    [Fact]
    public void MsAdpcmWavIsDecodedAndMixed()
    {
        // fmt extension: cbSize, samples per block (2 seed samples + 8 codes); default coefficients.
        byte[] extra = [2, 0, 10, 0];
        // Header: predictor 0, delta 16, newest sample 1000, oldest 500; then codes of +1.
        byte[] block = [0, 16, 0, 0xE8, 0x03, 0xF4, 0x01, 0x11, 0x11, 0x11, 0x11];
        var fx = PortSoundEffect.FromStream(new MemoryStream(Wav(2, 1, 44100, block.Length, 4, extra, block)));
        fx.Play();
        // Expected output is the oldest header sample, then the newest, then each code adding the
        // delta of 16.
        var left = Mix(4).Where((_, i) => i % 2 == 0).Select(x => (int)MathF.Round(x * 32768)).ToArray();
        Assert.Equal(new[] { 500, 1000, 1016, 1032 }, left);
        Mix(20);
    }

    [DllImport("libSDL2-2.0.so.0")] static extern int SDL_AudioInit(string driver);
    [DllImport("libSDL2-2.0.so.0")] static extern void SDL_PauseAudioDevice(uint dev, int pause);

    [Fact]
    public void TheOpenedDeviceStreamsTheMixThroughSdlsDiskDriver()
    {
        // SDL's disk driver writes the mix to sdlaudio.raw, so the old file goes first; 8192 is a
        // quarter of full scale, so a float near 0.25 shows the looped voice reached the device.
        File.Delete("sdlaudio.raw");
        Assert.Equal(0, SDL_AudioInit("disk"));
        Mixer.Open();
        var dev = (uint)typeof(Mixer).GetField("_dev", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        Assert.NotEqual(0u, dev);
        var v = new PortSoundEffect(Pcm16(8192, 8192, 8192, 8192), 0, 8, 44100, AudioChannels.Mono, 0, 0).CreateInstance();
        v.IsLooped = true;
        v.Play();
        Thread.Sleep(400);
        SDL_PauseAudioDevice(dev, 1);
        v.Stop();
        using var f = new FileStream("sdlaudio.raw", FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        var bytes = new byte[f.Length];
        f.ReadExactly(bytes);
        var samples = MemoryMarshal.Cast<byte, float>(bytes).ToArray();
        Assert.Contains(samples, s => MathF.Abs(s - 0.25f) < 0.001f);
    }
}

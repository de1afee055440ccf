/*
 * Mixes sound effect instances in software into a stereo 32-bit float stream. Add registers an
 * instance in a shared list. Callback, with SDL's audio callback signature, clears the buffer and
 * resamples each playing voice by linear interpolation at its rate, pitch, volume and pan. It then
 * handles looping or end of data and clips the sum. Both use the same lock, and voices no longer
 * playing leave the list.
 */
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.PcPort;

namespace Microsoft.Xna.Framework.Audio;

/// <summary>
/// Software voice mixer pulling from an SDL audio device (stereo float32
/// callback).
/// </summary>
public static class Mixer
{
    private static readonly List<SoundEffectInstance> _voices = new();
    private static readonly object _lock = new();
    private static uint _dev;
    private static int _rate = 44100;
    private static float[] _mix = Array.Empty<float>();

    /// <summary>
    /// Opens the default output device once, stereo float32 fed by Callback, and starts it.
    /// Without a sound card SDL_AUDIODRIVER=dummy or disk serves.
    /// </summary>
    public static unsafe void Open()
    {
        if (_dev != 0) return;
        var want = new Sdl.AudioSpec
        {
            freq = _rate, format = Sdl.AUDIO_F32SYS, channels = 2, samples = 1024,
            callback = (IntPtr)(delegate* unmanaged<IntPtr, byte*, int, void>)&Callback,
        };
        _dev = Sdl.SDL_OpenAudioDevice(IntPtr.Zero, 0, ref want, out var got, 0);
        if (_dev == 0) { Pc.Log("audio: " + Sdl.GetError()); return; }
        _rate = got.freq;
        Sdl.SDL_PauseAudioDevice(_dev, 0);
    }

    /// <summary>
    /// Adding an instance already in the list does nothing.
    /// </summary>
    internal static void Add(SoundEffectInstance i) { lock (_lock) if (!_voices.Contains(i)) _voices.Add(i); }

    /// <summary>
    /// Lets native code call this method through a function pointer; an exception escaping it
    /// terminates the process.
    /// </summary>
    [UnmanagedCallersOnly]
    private static unsafe void Callback(IntPtr ud, byte* stream, int len)
    {
        float* o = (float*)stream;
        // Each stereo frame is two 4-byte floats, so 4096 bytes give 512 frames.
        int n = len / 8; // stereo frames
        new Span<float>(o, n * 2).Clear();

        float master = SoundEffect.MasterVolume * (Pc.Config.MasterVolume / 100f);
        if (!Pc.HasFocus) master *= 0f; // mute while the window is not focused

        lock (_lock)
        {
            // Walking backwards lets RemoveAt drop a voice without skipping the next one.
            for (int vi = _voices.Count - 1; vi >= 0; vi--)
            {
                var v = _voices[vi];
                if (v.State != SoundState.Playing) { _voices.RemoveAt(vi); continue; }
                var fx = v.Fx;
                var pcm = fx.Pcm;
                int ch = fx.Channels;
                int frames = pcm.Length / ch;
                if (frames < 2) { v.SetStopped(); _voices.RemoveAt(vi); continue; }

                // E.g. a 22050 Hz sound on a 44100 Hz output at pitch 0 advances 0.5 source frames
                // per output frame, and pitch 1 doubles that.
                double ratio = (double)fx.Rate / _rate * Math.Pow(2, Math.Clamp(v.Pitch, -1f, 1f));
                float vol = Math.Clamp(v.Volume, 0f, 1f) * master;
                float pan = Math.Clamp(v.Pan, -1f, 1f);
                // Panning only attenuates the far side: pan 0.5 leaves the right at full volume
                // and the left at half.
                float pl = vol * (pan > 0 ? 1f - pan : 1f), pr = vol * (pan < 0 ? 1f + pan : 1f);
                int loopEnd = fx.LoopLength > 0 ? Math.Min(frames, fx.LoopStart + fx.LoopLength) : frames;
                int loopStart = fx.LoopLength > 0 ? fx.LoopStart : 0;

                double pos = v.Pos;
                for (int f = 0; f < n; f++)
                {
                    int i0 = (int)pos;
                    // Stopping one frame before the end keeps the read of i0 + 1 in range.
                    if (i0 >= (v.IsLooped ? loopEnd : frames) - 1)
                    {
                        if (v.IsLooped)
                        {
                            // Carries the fractional overshoot past the loop end into the loop
                            // start.
                            pos = loopStart + (pos - (loopEnd - 1));
                            i0 = (int)pos;
                            if (i0 >= frames - 1) { pos = loopStart; i0 = loopStart; }
                        }
                        else { v.SetStopped(); break; }
                    }
                    float t = (float)(pos - i0);
                    float l, r;
                    if (ch == 1)
                    {
                        l = r = pcm[i0] + (pcm[i0 + 1] - pcm[i0]) * t;
                    }
                    else
                    {
                        int j0 = i0 * 2;
                        l = pcm[j0] + (pcm[j0 + 2] - pcm[j0]) * t;
                        r = pcm[j0 + 1] + (pcm[j0 + 3] - pcm[j0 + 1]) * t;
                    }
                    o[f * 2] += l * (1f / 32768f) * pl;
                    o[f * 2 + 1] += r * (1f / 32768f) * pr;
                    pos += ratio;
                }
                v.Pos = pos;
                if (v.State != SoundState.Playing) _voices.RemoveAt(vi);
            }
        }

        // Summed voices can exceed the float range, so each sample is limited to -1..1.
        for (int i = 0; i < n * 2; i++) // clip
        {
            float x = o[i];
            o[i] = x > 1f ? 1f : x < -1f ? -1f : x;
        }
    }
}

/*
 * The port's own sound effects, played by its software Mixer. A SoundEffect holds 16-bit samples,
 * read from WAV data (PCM, or MS-ADPCM through MsAdpcm) or given as raw PCM bytes. Each
 * SoundEffectInstance is one voice with its read position; Play hands it to the Mixer.
 */
namespace Microsoft.Xna.Framework.Audio;

public sealed class SoundEffect
{
    /// <summary>
    /// Scales every voice, on top of the volume setting.
    /// </summary>
    public static float MasterVolume { get; set; } = 1f;

    internal short[] Pcm { get; }
    internal int Channels { get; }
    internal int Rate { get; }
    /// <summary>
    /// The loop in sample frames; a length of 0 loops the whole sound.
    /// </summary>
    internal int LoopStart { get; }
    internal int LoopLength { get; }

    SoundEffect(short[] pcm, int rate, int channels, int loopStart, int loopLength)
    {
        Pcm = pcm; Rate = rate; Channels = channels; LoopStart = loopStart; LoopLength = loopLength;
    }

    /// <summary>
    /// 16-bit little-endian PCM bytes, with the loop in sample frames.
    /// </summary>
    public SoundEffect(byte[] buffer, int offset, int count, int sampleRate, AudioChannels channels, int loopStart, int loopLength)
        : this(ToShorts(buffer, offset, count), sampleRate, (int)channels, loopStart, loopLength) { }

    static short[] ToShorts(byte[] b, int offset, int count)
    {
        var s = new short[count / 2];
        Buffer.BlockCopy(b, offset, s, 0, s.Length * 2);
        return s;
    }

    /// <summary>
    /// Reads a RIFF WAVE file of 16-bit PCM or MS-ADPCM.
    /// </summary>
    public static SoundEffect FromStream(Stream stream)
    {
        var r = new BinaryReader(stream);
        if (new string(r.ReadChars(4)) != "RIFF") throw new InvalidDataException("not a RIFF file");
        r.ReadInt32();
        if (new string(r.ReadChars(4)) != "WAVE") throw new InvalidDataException("not a WAVE file");
        byte[] fmt = null, data = null;
        while (stream.Position + 8 <= stream.Length && (fmt == null || data == null))
        {
            string id = new(r.ReadChars(4));
            int size = r.ReadInt32();
            var body = r.ReadBytes(size);
            if (size % 2 == 1 && stream.Position < stream.Length) r.ReadByte();
            if (id == "fmt ") fmt = body;
            else if (id == "data") data = body;
        }
        if (fmt == null || data == null) throw new InvalidDataException("WAVE file without fmt or data");
        int tag = BitConverter.ToUInt16(fmt, 0), ch = BitConverter.ToUInt16(fmt, 2), rate = BitConverter.ToInt32(fmt, 4);
        int block = BitConverter.ToUInt16(fmt, 12), bits = BitConverter.ToUInt16(fmt, 14);
        if (tag == 1 && bits == 16) return new SoundEffect(ToShorts(data, 0, data.Length), rate, ch, 0, 0);
        if (tag == 2) return new SoundEffect(MsAdpcm.Decode(data, ch, block, fmt), rate, ch, 0, 0);
        throw new NotSupportedException($"WAVE format {tag} with {bits} bits");
    }

    public SoundEffectInstance CreateInstance() => new(this);

    public bool Play(float volume = 1f, float pitch = 0f, float pan = 0f)
    {
        var i = new SoundEffectInstance(this) { Volume = volume, Pitch = pitch, Pan = pan };
        i.Play();
        return true;
    }
}

public sealed class SoundEffectInstance
{
    internal SoundEffectInstance(SoundEffect fx) { Fx = fx; }

    internal SoundEffect Fx { get; }
    /// <summary>
    /// Read position in source frames, advanced by the Mixer.
    /// </summary>
    internal double Pos { get; set; }
    public SoundState State { get; private set; } = SoundState.Stopped;
    public float Volume { get; set; } = 1f;
    public float Pitch { get; set; }
    public float Pan { get; set; }
    public bool IsLooped { get; set; }

    internal void SetStopped() => State = SoundState.Stopped;

    /// <summary>
    /// Starts from the beginning, or carries on where a pause left it.
    /// </summary>
    public void Play()
    {
        if (State == SoundState.Stopped) Pos = 0;
        State = SoundState.Playing;
        Mixer.Add(this);
    }

    public void Pause() { if (State == SoundState.Playing) State = SoundState.Paused; }
    public void Stop() => SetStopped();
}

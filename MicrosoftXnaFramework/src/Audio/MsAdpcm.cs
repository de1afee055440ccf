/*
 * Decodes MS-ADPCM data into interleaved 16-bit PCM, one block at a time. Each block opens with a
 * per-channel header of predictor index, step delta and two seed samples, which are emitted oldest
 * first. Every following 4-bit code, high nibble first and channels alternating, predicts from the
 * two previous samples with the chosen coefficient pair, adds the code times delta, clamps, then
 * adapts delta through the Adapt table.
 */
namespace Microsoft.Xna.Framework.Audio;

/// <summary>
/// MS-ADPCM decoder (WAVE_FORMAT_ADPCM, 0x0002).
/// </summary>
internal static class MsAdpcm
{
    private static readonly int[] Adapt =
        { 230, 230, 230, 230, 307, 409, 512, 614, 768, 614, 512, 409, 307, 230, 230, 230 };
    private static readonly short[,] DefCoef = { { 256, 0 }, { 512, -256 }, { 0, 0 }, { 192, 64 }, { 240, 0 }, { 460, -208 }, { 392, -232 } };

    /// <param name="fmt">format header bytes, starting at wFormatTag</param>
    public static short[] Decode(byte[] data, int ch, int block, byte[] fmt)
    {
        // wSamplesPerBlock sits at offset 18 of the format header. Without it the count is
        // derived, e.g. a mono 1024-byte block gives (1024 - 7) * 8 / 4 + 2 = 2036.
        int spb = fmt.Length >= 20 ? BitConverter.ToUInt16(fmt, 18) : (block - 7 * ch) * 8 / (4 * ch) + 2;
        var c = DefCoef;
        // A custom coefficient table (a count at offset 20, then pairs from 22) replaces the
        // defaults only when the header holds all of it.
        if (fmt.Length >= 22)
        {
            int n = BitConverter.ToUInt16(fmt, 20);
            if (n > 0 && fmt.Length >= 22 + n * 4)
            {
                c = new short[n, 2];
                for (int i = 0; i < n; i++) { c[i, 0] = BitConverter.ToInt16(fmt, 22 + i * 4); c[i, 1] = BitConverter.ToInt16(fmt, 24 + i * 4); }
            }
        }

        var o = new List<short>(data.Length * 4);
        int nc = c.GetLength(0);
        // A block is decoded only while its full 7-byte-per-channel header fits, and a final short
        // block stops at the data's end.
        for (int p = 0; p + 7 * ch <= data.Length; p += block)
        {
            int end = Math.Min(p + block, data.Length);
            int i2 = p;
            var pred = new int[ch]; var delta = new int[ch]; var s1 = new int[ch]; var s2 = new int[ch];
            // Clamping the index keeps the coefficient lookup inside the table.
            for (int k = 0; k < ch; k++) pred[k] = Math.Min((int)data[i2++], nc - 1);
            for (int k = 0; k < ch; k++) { delta[k] = (short)(data[i2] | (data[i2 + 1] << 8)); i2 += 2; }
            for (int k = 0; k < ch; k++) { s1[k] = (short)(data[i2] | (data[i2 + 1] << 8)); i2 += 2; }
            for (int k = 0; k < ch; k++) { s2[k] = (short)(data[i2] | (data[i2 + 1] << 8)); i2 += 2; }
            // the two predictor samples come first, oldest (s2) then newest (s1)
            for (int k = 0; k < ch; k++) o.Add((short)s2[k]);
            for (int k = 0; k < ch; k++) o.Add((short)s1[k]);

            int produced = 2, ck = 0;
            while (i2 < end && produced < spb)
            {
                byte b = data[i2++];
                for (int half = 0; half < 2; half++)
                {
                    int code = half == 0 ? b >> 4 : b & 0xF, k = ck;
                    int sc = code >= 8 ? code - 16 : code;                       // signed nibble
                    int sample = Math.Clamp(((s1[k] * c[pred[k], 0] + s2[k] * c[pred[k], 1]) >> 8) + sc * delta[k], -32768, 32767);
                    s2[k] = s1[k]; s1[k] = sample;
                    // E.g. code 0 with delta 100 gives 230 * 100 >> 8 = 89, and delta never drops
                    // below 16.
                    delta[k] = Math.Max(16, (Adapt[code] * delta[k]) >> 8);
                    o.Add((short)sample);
                    // produced counts whole frames, so decoding stops at spb even if bytes remain.
                    ck = (ck + 1) % ch; if (ck == 0) produced++;
                }
            }
        }
        return o.ToArray();
    }
}

/*
 * Small helpers called from the game's code: a thread wrapper that always releases the thread's GL
 * context, a camera tilt gate read from the config, case mapping kept within the first 256 code
 * points, and a block copy that keeps forward-copy semantics for overlapping bytes.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Microsoft.Xna.Framework.PcPort;

/// <summary>
/// Semantic patches applied at call sites rather than in the decompiled bodies.
/// </summary>
public static class Compat
{
    /// <summary>Releases the current thread's GL context after the body returns.</summary>
    public static ThreadStart WrapThreadStart(ThreadStart body) => () =>
    {
        // The finally runs even when the body throws, so the context is released on every exit.
        try { body(); }
        finally { Pc.ReleaseThreadGl(); }
    };

    /// <summary>Returns the value when camera tilt is enabled in the config, otherwise 0.</summary>
    public static float CameraTilt(float v) => Pc.Config.CameraTilt ? v : 0f;

    /// <summary>
    /// Case mapping that never maps a character below U+0100 to one at or above it; such a
    /// character comes back unchanged.
    /// </summary>
    public static char ToUpper(char c)
    {
        char r = char.ToUpper(c);
        // For example, U+00FF uppercases to U+0178, so it is returned unchanged.
        return r < 0x100 || c >= 0x100 ? r : c;
    }

    public static char ToLower(char c)
    {
        char r = char.ToLower(c);
        return r < 0x100 || c >= 0x100 ? r : c;
    }

    static int _reported;

    /// <summary>
    /// Buffer.BlockCopy, except that a forward-overlapping copy within one byte array is done
    /// byte by byte from the start. Where PGR_CFCOPY_LOG=1 is set, the first few such copies are
    /// logged with their stack.
    /// </summary>
    public static void BlockCopyForward(Array src, int srcOffset, Array dst, int dstOffset, int count)
    {
        // In the same array with the destination inside the source range, copying forward spreads
        // the early bytes. Copying 3 bytes from offset 0 to offset 1 of [a,b,c,d] gives [a,a,a,a],
        // whereas Buffer.BlockCopy copies as if through a temporary and gives [a,a,b,c].
        if (src is byte[] s && dst is byte[] d && ReferenceEquals(s, d) && dstOffset > srcOffset && dstOffset < srcOffset + count)
        {
            // Forward overlap: keep byte-forward copy semantics.
            for (int i = 0; i < count; i++) d[dstOffset + i] = s[srcOffset + i];
            if (_reported < 5 && System.Environment.GetEnvironmentVariable("PGR_CFCOPY_LOG") == "1")
            {
                // Counts only logged copies, so at most five are reported. StackTrace(1) starts at
                // the caller, leaving out this method's own frame.
                _reported++;
                Pc.Log($"overlapping BlockCopy src={srcOffset} dst={dstOffset} n={count} len={s.Length}\n"
                     + new StackTrace(1).ToString());
            }
            return;
        }
        System.Buffer.BlockCopy(src, srcOffset, dst, dstOffset, count);
    }
}

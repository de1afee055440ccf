/*
 * Turns a path written with arbitrary letter case and either separator into one that matches the
 * entries on disk, walking it one segment at a time.
 */
using System;
using System.IO;

namespace Microsoft.Xna.Framework.PcPort;

/// <summary>
/// Resolves a path on case-sensitive file systems: when it does not exist as written, each
/// segment is matched case-insensitively against the existing entries. On Windows the path is
/// returned unchanged.
/// </summary>
public static class PathUtil
{
    public static string Resolve(string path)
    {
        // Backslashes are converted first, so Windows-style separators also split into segments.
        path = path.Replace('\\', '/');
        if (File.Exists(path) || Directory.Exists(path) || OperatingSystem.IsWindows()) return path;
        // A relative path is walked from ".", so the result comes back with a "./" prefix.
        var cur = Path.IsPathRooted(path) ? "/" : ".";
        foreach (var seg in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
        {
            var next = Path.Combine(cur, seg);
            // If several entries differ only in case, the first one enumerated wins. If none
            // matches, the name as written is kept and the walk continues, so the result may not
            // exist.
            if (!File.Exists(next) && !Directory.Exists(next) && Directory.Exists(cur))
                foreach (var e in Directory.EnumerateFileSystemEntries(cur))
                    if (string.Equals(Path.GetFileName(e), seg, StringComparison.OrdinalIgnoreCase)) { next = e; break; }
            cur = next;
        }
        return cur;
    }
}

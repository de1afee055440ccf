/*
 * Binary writer into its own growable memory stream. It adds writes for vector, quaternion and
 * matrix values as consecutive single-precision floats in field order, which PacketReader reads
 * back in the same order.
 */
namespace Microsoft.Xna.Framework.Net;
using System.IO;

public class PacketWriter : BinaryWriter
{
    public PacketWriter() : base(new MemoryStream())
    {
    }

    /// <summary>
    /// Bytes in the stream so far; for example, writing one Vector3 adds 12.
    /// </summary>
    public int Length => (int)BaseStream.Length;

    public int Position
    {
        get => (int)BaseStream.Position;
        // Moving back and writing overwrites existing bytes. Moving past the end and then writing
        // leaves a zero-filled gap.
        set => BaseStream.Position = value;
    }

    public void Write(Vector2 v) { Write(v.X); Write(v.Y); }
    public void Write(Vector3 v) { Write(v.X); Write(v.Y); Write(v.Z); }
    public void Write(Vector4 v) { Write(v.X); Write(v.Y); Write(v.Z); Write(v.W); }
    public void Write(Quaternion q) { Write(q.X); Write(q.Y); Write(q.Z); Write(q.W); }
    public void Write(Matrix m)
    {
        // Row by row from M11 to M44: 16 floats, 64 bytes in all.
        var t = new[] { m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24, m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44 };
        foreach (var f in t)
            Write(f);
    }
}

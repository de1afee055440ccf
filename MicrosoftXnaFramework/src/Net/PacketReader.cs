/*
 * Binary reader over its own memory stream. It adds reads for vector and quaternion values that
 * consume floats in the order PacketWriter writes them.
 */
namespace Microsoft.Xna.Framework.Net;
using System.IO;

public class PacketReader : BinaryReader
{
    public PacketReader() : base(new MemoryStream())
    {
    }

    public int Length => (int)BaseStream.Length;

    public int Position
    {
        get => (int)BaseStream.Position;
        set => BaseStream.Position = value;
    }

    /// <summary>
    /// C# evaluates constructor arguments left to right, so the first float read becomes X and the
    /// next becomes Y.
    /// </summary>
    public Vector2 ReadVector2() => new(ReadSingle(), ReadSingle());
    public Vector3 ReadVector3() => new(ReadSingle(), ReadSingle(), ReadSingle());
    public Vector4 ReadVector4() => new(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
    public Quaternion ReadQuaternion() => new(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
}

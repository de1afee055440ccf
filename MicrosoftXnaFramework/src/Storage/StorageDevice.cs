/*
 * The storage device that the Guide's selector hands back. Games only keep the reference, so it
 * holds nothing.
 */
namespace Microsoft.Xna.Framework.Storage;

public sealed class StorageDevice
{
}

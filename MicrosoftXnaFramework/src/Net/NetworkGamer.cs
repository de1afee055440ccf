/*
 * Network-side gamer whose id, local and host flags only subclasses can set, while readiness is
 * freely writable.
 */
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net;

public class NetworkGamer : Gamer
{
    public byte Id { get; protected set; }
    public bool IsLocal { get; protected set; }
    public bool IsHost { get; protected set; }
    public bool IsReady { get; set; }
}

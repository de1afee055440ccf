/*
 * Local gamer whose data channel is inert: it never reports data, receives zero bytes with no
 * sender, and sends nothing.
 */
namespace Microsoft.Xna.Framework.Net;

public sealed class LocalNetworkGamer : NetworkGamer
{
    public bool IsDataAvailable => false;

    public int ReceiveData(PacketReader reader, out NetworkGamer sender) { sender = null; return 0; }
    public void SendData(PacketWriter writer, SendDataOptions options) { }
}

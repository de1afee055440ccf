/*
 * Base of the network errors this layer throws, with or without a message.
 */
namespace Microsoft.Xna.Framework.Net;

public class NetworkException : Exception
{
    public NetworkException() { }
    public NetworkException(string message) : base(message) { }
}

/*
 * Carries the join error code that a failed session join reports.
 */
namespace Microsoft.Xna.Framework.Net;

public class NetworkSessionJoinException(NetworkSessionJoinError e) : NetworkException
{
    public NetworkSessionJoinError JoinError { get; } = e;
}

/*
 * Event argument types for game start and end, gamer join and leave, and session end. Each holds
 * the value it was built with. Also holds a table of eight optional integer session properties.
 */
using System;

namespace Microsoft.Xna.Framework.Net;

public class GameStartedEventArgs : EventArgs;

public class GameEndedEventArgs : EventArgs;

public class GamerJoinedEventArgs(NetworkGamer g) : EventArgs
{
    public NetworkGamer Gamer { get; } = g;
}

public class GamerLeftEventArgs(NetworkGamer g) : EventArgs
{
    public NetworkGamer Gamer { get; } = g;
}

public class NetworkSessionEndedEventArgs(NetworkSessionEndReason r) : EventArgs
{
    public NetworkSessionEndReason EndReason { get; } = r;
}

public class NetworkSessionProperties
{
    private readonly int?[] _v = new int?[8];
    /// <summary>
    /// Only indexes 0 to 7 are valid, and any other index throws from the array. An entry never
    /// assigned reads as null.
    /// </summary>
    public int? this[int i] { get => _v[i]; set => _v[i] = value; }
    public int Count => 8;
}

/*
 * Session type whose every create, find and join call throws NetworkNotAvailableException, so a
 * game can only take its network-unavailable path. The constructor is private and no code here
 * creates an instance. Its state properties report an ended, non-host, idle session, its gamer
 * collections are empty, and its control methods do nothing.
 */
using Microsoft.Xna.Framework.GamerServices;
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Net;

public sealed class NetworkSession : IDisposable
{
    /// <summary>
    /// Each collection wraps its own empty list, which nothing here adds to, so enumerating any of
    /// them yields no gamers.
    /// </summary>
    public GamerCollection<NetworkGamer> AllGamers { get; } = new(new List<NetworkGamer>());
    public GamerCollection<NetworkGamer> RemoteGamers { get; } = new(new List<NetworkGamer>());
    public GamerCollection<LocalNetworkGamer> LocalGamers { get; } = new(new List<LocalNetworkGamer>());

    NetworkSession() { }

    /// <summary>
    /// Throws before using any argument, so the callback never runs and no IAsyncResult exists to
    /// pass to EndCreate.
    /// </summary>
    public static IAsyncResult BeginCreate(NetworkSessionType type, int maxLocalGamers, int maxGamers, int privateSlots, NetworkSessionProperties props, AsyncCallback cb, object state)
        => throw new NetworkNotAvailableException();

    public static NetworkSession EndCreate(IAsyncResult r) => throw new NetworkNotAvailableException();

    public static IAsyncResult BeginFind(NetworkSessionType type, int maxLocalGamers, NetworkSessionProperties props, AsyncCallback cb, object state)
        => throw new NetworkNotAvailableException();

    public static AvailableNetworkSessionCollection EndFind(IAsyncResult r) => throw new NetworkNotAvailableException();

    public static IAsyncResult BeginJoin(AvailableNetworkSession s, AsyncCallback cb, object state) => throw new NetworkNotAvailableException();

    public static NetworkSession EndJoin(IAsyncResult r) => throw new NetworkNotAvailableException();

    public NetworkSessionState SessionState => NetworkSessionState.Ended;
    public bool IsHost => false;
    public bool IsEveryoneReady => false;
    /// <summary>
    /// Stored only; no other member reads these flags.
    /// </summary>
    public bool AllowHostMigration { get; set; }
    public bool AllowJoinInProgress { get; set; }
    public int BytesPerSecondReceived => 0;
    public int BytesPerSecondSent => 0;

    /// <summary>
    /// Declared so game code can subscribe, but nothing here raises these events.
    /// </summary>
    public event EventHandler<GameStartedEventArgs> GameStarted;
    public event EventHandler<GameEndedEventArgs> GameEnded;
    public event EventHandler<GamerJoinedEventArgs> GamerJoined;
    public event EventHandler<GamerLeftEventArgs> GamerLeft;
    public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

    public void StartGame() { }
    public void EndGame() { }
    public void ResetReady() { }
    public void Update() { }
    public void Dispose() { }
}

/*
 * Declares network session states, types, end reasons, join errors and send options.
 */
namespace Microsoft.Xna.Framework.Net;

public enum NetworkSessionEndReason { ClientSignedOut, HostEndedSession, RemovedByHost, Disconnected }
public enum NetworkSessionJoinError { SessionNotFound, SessionNotJoinable, SessionFull }
public enum NetworkSessionState { Lobby, Playing, Ended }
public enum NetworkSessionType { Local, SystemLink, PlayerMatch, Ranked }

/// <summary>
/// ReliableInOrder, 3, equals Reliable | InOrder combined.
/// </summary>
[Flags]
public enum SendDataOptions { None = 0, Reliable = 1, InOrder = 2, ReliableInOrder = 3, Chat = 4 }

/*
 * Signals with a fixed message that wireless networking cannot be used.
 */
namespace Microsoft.Xna.Framework.Net;

public class NetworkNotAvailableException() : NetworkException("Zune wireless is not available in this build");

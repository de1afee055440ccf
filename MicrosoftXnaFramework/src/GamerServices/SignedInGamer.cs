/*
 * Signed-in local player with a fixed index of One, never a guest nor online, and constant game
 * defaults.
 */
namespace Microsoft.Xna.Framework.GamerServices;

public sealed class SignedInGamer : Gamer
{
	public GameDefaults GameDefaults { get; } = new();
	internal SignedInGamer(string tag) { Gamertag = tag; }
	public PlayerIndex PlayerIndex => PlayerIndex.One;
	public bool IsGuest => false;

	public bool IsSignedInToLive => false;
}

/*
 * Base gamer whose display name is its gamertag, defaulting to "Player". Its static SignedInGamers
 * always returns one shared collection.
 */
namespace Microsoft.Xna.Framework.GamerServices;

public abstract class Gamer
{
	public string Gamertag { get; protected set; } = "Player";
	public string DisplayName => Gamertag;
	public object Tag { get; set; }
	public bool IsDisposed { get; protected set; }

	public static SignedInGamerCollection SignedInGamers => SignedInGamerCollection.Instance;
	protected Gamer() { }
	public override string ToString() => Gamertag;
}

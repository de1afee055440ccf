/*
 * Read-only gamer lists enumerated through a struct enumerator, so foreach over the concrete type
 * needs no heap allocation. The signed-in list is one shared instance holding a single player,
 * named from the "name" setting or "Player".
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices;

public class GamerCollection<T> : ReadOnlyCollection<T>, IEnumerable<T>, IEnumerable where T : Gamer
{
	internal GamerCollection(IList<T> list) : base(list) { }

	/// <summary>
	/// foreach on the concrete type binds to this public method and gets the struct; enumerating
	/// through the interface boxes it.
	/// </summary>
	public GamerCollectionEnumerator GetEnumerator() => new(this);
	IEnumerator<T> IEnumerable<T>.GetEnumerator() => GetEnumerator();

	// https://stackoverflow.com/questions/279665/net-foreach-struct-enumeration-boxing
	public struct GamerCollectionEnumerator : IEnumerator<T>
	{
		readonly GamerCollection<T> _c;
		int _i;
		/// <summary>
		/// Starts before the first item, so MoveNext must be called before Current. Reading Current
		/// at index -1, or after MoveNext returns false, throws.
		/// </summary>
		internal GamerCollectionEnumerator(GamerCollection<T> c) { _c = c; _i = -1; }
		public T Current => _c[_i];
		object IEnumerator.Current => Current;
		public bool MoveNext() => ++_i < _c.Count;
		public void Reset() => _i = -1;
		public void Dispose() { }
	}
}

public sealed class SignedInGamerCollection : GamerCollection<SignedInGamer>
{
	private SignedInGamerCollection(IList<SignedInGamer> l) : base(l) { }

	internal static readonly SignedInGamerCollection Instance = new([
		new SignedInGamer(PcPort.Pc.Config.Get("name", "Player")),
	]);

	/// <summary>
	/// PlayerIndex One maps to index 0; with the single signed-in gamer, Two and above give null
	/// rather than throwing.
	/// </summary>
	public SignedInGamer this[PlayerIndex i]
	{
		// Expect null if out of range
		get => Count <= (int)i ? null : base[(int)i];
	}
}

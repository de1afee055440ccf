/*
 * Touch points, plus a read-only collection of them that the PC input layer hands back for each
 * state query.
 */
namespace Microsoft.Xna.Framework.Input;
using System;
using System.Collections;
using System.Collections.Generic;

public struct TouchLocation(int id, TouchLocationState state, Vector2 pos, float pressure) : IEquatable<TouchLocation>
{
	private int _id = id;
	private Vector2 _pos = pos;
	private float _pressure = pressure;
	private TouchLocationState _state = state;

	public int Id => _id;
	public Vector2 Position => _pos;
	public float Pressure => _pressure;
	public TouchLocationState State => _state;
	/// <summary>
	/// Pressure is left out, so two points differing only in pressure are equal. Hashing the id
	/// alone stays consistent with this equality.
	/// </summary>
	public bool Equals(TouchLocation o) => _id == o._id && _pos == o._pos && _state == o._state;
	public override bool Equals(object o) => o is TouchLocation l && Equals(l);

	public override int GetHashCode() => _id;
}

public struct TouchCollection(TouchLocation[] t) : IEnumerable<TouchLocation>
{
	private readonly TouchLocation[] _t = t;

	/// <summary>
	/// A default TouchCollection has a null array. Count is then 0 and enumeration yields nothing,
	/// but the indexer throws.
	/// </summary>
	public int Count => _t != null ? _t.Length : 0;

	public TouchLocation this[int i] => _t[i];

	public IEnumerator<TouchLocation> GetEnumerator() => ((IEnumerable<TouchLocation>)_t ?? []).GetEnumerator();
	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

/*
 * Describes a found session and wraps a list of them as a read-only collection. Only this assembly
 * can fill the fields or build the collection, and disposing it does nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Net
{
	public sealed class AvailableNetworkSession
	{
		public int OpenPublicGamerSlots { get; internal set; }
		public int CurrentGamerCount { get; internal set; }
		public string HostGamertag { get; internal set; } = "";
	}

	public sealed class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
	{
		/// <summary>
		/// ReadOnlyCollection wraps the given list rather than copying it, so later changes to that
		/// list show through.
		/// </summary>
		internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> l) : base(l) { }

		public void Dispose() { }
	}
}

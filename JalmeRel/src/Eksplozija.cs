/*
 * Eksplozija is the fire left where a bomb went off. Two explosions count as equal when they sit
 * on the same field, so collections treat two fires on one field as one. The constructor starts
 * the explosion from the time the bomb's fuse overshot. lahkoEksplodiraVSmeri and je_eksploziven
 * decide which sprites the fire may pass or consume.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.ObjectModel;

namespace JalmeRel
{
	public partial class Eksplozija : Sprite, IEquatable<Eksplozija>
	{
		const float cas_eksplozije = 0.45f;

		private enum tipOgnja { dol_konec, levo_konec, desno_konec, gor_konec, sredina, navpicno, vodoravno }
		private class podatkiOgenj
		{
			public readonly poljeIgrisca poz;
			public readonly tipOgnja tip;
			public podatkiOgenj(tipOgnja t, poljeIgrisca tock_ig)
			{
				tip = t;
				poz = tock_ig;
			}
		}

		readonly Collection<poljeIgrisca> collisions;
		readonly Collection<podatkiOgenj> slike;

		readonly Collection<Igralec> igralci;
		public int moc_eksplozije;
		float preteceno;
		bool prvic;
		bool samoracunam;

		public Eksplozija(Point pozicija_polja, Collection<Igralec> seznam, Igralec lastnik, float pretecenoEksplozijaTime)
			: this(pozicija_polja, seznam, lastnik, false)
		{
			// Starts this explosion's clock at the bomb's overshoot, for example 0.03 for a fuse
			// read at 2.53 s.
			preteceno = pretecenoEksplozijaTime;
		}

		public override TipSprita tip_sprita
		{
			get { return TipSprita.Eksplozija; }
		}

		public override Texture2D sprite
		{
			get { return Svet.eksplozija; }
		}

		public Collection<poljeIgrisca> Collisions
		{
			get { return collisions; }
		}

		private static bool lahkoEksplodiraVSmeri(Igralec lastnik, Sprite slicica)
		{
			// Without a super bomb the result is always false; with one, walls and bombs still
			// stop the fire.
			if (lastnik.ima_super_bombo)
			{

				if (slicica is Stena || slicica is Bomba)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else
			{
				return false;
			}
		}

		private static bool je_eksploziven(Sprite slicica)
		{
			// Walls and other explosions return false; every other sprite returns true.
			return !(slicica is Stena || slicica is Eksplozija);
		}

		public bool Equals (Eksplozija druga)
		{
			if (druga == null)
				return false;
			return (druga.pozicija_polja.X == pozicija_polja.X) &&
				   (druga.pozicija_polja.Y == pozicija_polja.Y);
		}

		public override int GetHashCode()
		{
			// XOR gives (2,3) and (3,2) the same hash; Equals still tells them apart.
			return (pozicija_polja.X.GetHashCode() ^ pozicija_polja.Y.GetHashCode());
		}

		public override bool Equals(object obj)
		{
			Eksplozija objAsPart = obj as Eksplozija;
			if (objAsPart == null)
				return false;
			else
				return Equals(objAsPart);
		}
	}
}

/*
 * Bomba is a bomb placed on the field. Each update adds the elapsed time to its fuse, slides the
 * bomb along if it was kicked, and turns it into an Eksplozija once the fuse reaches cas_bombe.
 * The public constructor picks a three-frame animation for the owner, while the protected one lets
 * subclasses such as SuperBomb supply their own animation. On detonation the fuse's overshoot is
 * handed to the new explosion, so its clock starts where the bomb's stopped.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace JalmeRel
{
	public class Bomba : Sprite
	{
		public const int najvec_bomb = 10;
		public const int najvecja_moc_bombe = 15;
		public const int privzeta_moc_bombe = 2;
		public const int privzeto_stevilo_bomb = 2;

		const int stevilo_slicic = 6;
		const float cas_bombe = 2.5f;

		readonly Collection<Igralec> igralci;
		float casovnik;
		double zadnji_premaknjen_cas;

		bool je_brcnjena;

		public Bomba(Point pozicija_polja, Igralec lastnik, Collection<Igralec> igralci)
			:this (pozicija_polja, lastnik, igralci,  Animacija.bombaAnimacija(3, lastnik.Index))
		{
		}

		protected Bomba(Point pozicija_polja, Igralec lastnik, Collection<Igralec> igralci, animiranSprite animacija)
			: base(pozicija_polja, lastnik, animacija)
		{
			this.igralci = igralci;
			Igra1.svet.info += "\n" + lastnik.Ime + " has throwen bomb";
		}

		private Premikanje SmerKamorJeBilaBrcnjena
		{
			get;
			set;
		}

		public override TipSprita tip_sprita
		{
			get { return TipSprita.bomba; }
		}
		public override Texture2D sprite
		{
			get { return Svet.tekstura_bombe; }
		}

		public void Detoniraj(float pretecenoEksplozijaTime)
		{
			//lastniku se zmanjša število postavljenih bomb
			lastnik.odstraniBombe();
			// The owner's bomb count drops first; the explosion then replaces the bomb on its
			// field through Svet.nastaviPolje.
			Eksplozija eksplozija = new Eksplozija(pozicija_polja, igralci,lastnik,pretecenoEksplozijaTime);
			

			Svet.nastaviPolje(eksplozija);
		}

		/// <summary>
		/// Counts the fuse and detonates at cas_bombe; a kicked bomb slides one field every 0.1 s
		/// while the next field in its direction is free.
		/// </summary>
		public override void Posodobi(GameTime casIgre, Svet polje)
		{
			float dt = (float)casIgre.ElapsedGameTime.TotalSeconds;
			casovnik += dt;
			if (je_brcnjena)
			{
				zadnji_premaknjen_cas += dt;
				if (zadnji_premaknjen_cas >= 0.1)
				{
					zadnji_premaknjen_cas = 0;
					// A slide stops when the step yields the same field or when the next field
					// already holds any sprite.
					Point naprej = poljeIgrisca.Povecuj(pozicija_polja, SmerKamorJeBilaBrcnjena);
					if (naprej != pozicija_polja && Svet.dobiPolje(naprej) == null)
						Svet.Premakni(pozicija_polja, naprej);
					else
						je_brcnjena = false;
				}
			}
			if (casovnik >= cas_bombe)
				Detoniraj(casovnik - cas_bombe);
		}

		public void brcniBombo(Premikanje smer)
		{
			je_brcnjena = true;
			SmerKamorJeBilaBrcnjena = smer;
		}
	}
}

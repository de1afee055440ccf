using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JalmeRel
{
	public partial class Eksplozija
	{
		/// <summary>
		/// Ogenj se iz srediscnega polja razsiri za moc lastnikove bombe v stiri smeri. Z
		/// samoracunam le izracuna polja, ne unici, ne prizge in ne ubije nicesar.
		/// </summary>
		public Eksplozija(Point pozicija_polja, Collection<Igralec> seznam, Igralec lastnik, bool samoracunam)
			: base(pozicija_polja, lastnik, Animacija.EksplozijaAnimacija())
		{
			igralci = seznam;
			this.samoracunam = samoracunam;
			prvic = true;
			moc_eksplozije = lastnik.moc_bombe;
			collisions = new Collection<poljeIgrisca>();
			slike = new Collection<podatkiOgenj>();

			collisions.Add(new poljeIgrisca(pozicija_polja, false));
			slike.Add(new podatkiOgenj(tipOgnja.sredina, new poljeIgrisca(pozicija_polja, false)));
			razsiri(Premikanje.Gor, tipOgnja.navpicno, tipOgnja.gor_konec);
			razsiri(Premikanje.Dol, tipOgnja.navpicno, tipOgnja.dol_konec);
			razsiri(Premikanje.Levo, tipOgnja.vodoravno, tipOgnja.levo_konec);
			razsiri(Premikanje.Desno, tipOgnja.vodoravno, tipOgnja.desno_konec);
		}

		/// <summary>
		/// Stena ali druga eksplozija ustavi ogenj pred poljem; prva ovira, bomba ali darilo ga
		/// ustavi na svojem polju, razen ce ga super bomba nese naprej.
		/// </summary>
		private void razsiri(Premikanje smer, tipOgnja vmes, tipOgnja konec)
		{
			List<poljeIgrisca> polja = new List<poljeIgrisca>();
			Point tocka = pozicija_polja;
			for (int i = 0; i < moc_eksplozije; i++)
			{
				Point naslednja = poljeIgrisca.Povecuj(tocka, smer);
				if (naslednja == tocka) break;
				tocka = naslednja;
				Sprite slicica = Svet.dobiPolje(tocka);
				if (slicica != null && !je_eksploziven(slicica)) break;
				polja.Add(new poljeIgrisca(tocka, false));
				if (slicica != null && !lahkoEksplodiraVSmeri(lastnik, slicica)) break;
			}
			for (int i = 0; i < polja.Count; i++)
			{
				collisions.Add(polja[i]);
				slike.Add(new podatkiOgenj(i == polja.Count - 1 ? konec : vmes, polja[i]));
			}
		}

		/// <summary>
		/// Ob prvi posodobitvi unici ovire (darilo ostane na igriscu) in prizge bombe v dosegu;
		/// dokler gori, ubije vsakega zivega igralca v ognju; po cas_eksplozije izgine.
		/// </summary>
		public override void Posodobi(GameTime casIgre, Svet polje)
		{
			if (!samoracunam)
			{
				if (prvic)
				{
					prvic = false;
					foreach (poljeIgrisca p in collisions)
					{
						Sprite slicica = Svet.dobiPolje(p.Pozicija);
						if (slicica is Ovira ovira)
						{
							Svet.odstraniPolje(p.Pozicija);
							if (ovira.Nadgradi != null)
								Svet.dodani_objekti.Add(ovira.Nadgradi);
						}
						else if (slicica is Bomba bomba)
						{
							bomba.Detoniraj(0);
						}
					}
				}
				foreach (Igralec igralec in igralci)
				{
					if (igralec.igralec_mrtev) continue;
					foreach (poljeIgrisca p in collisions)
					{
						if (igralec.igralecRect.Intersects(p.pravokotnik_ploscice))
						{
							igralec.Smrt(this);
							break;
						}
					}
				}
			}
			preteceno += (float)casIgre.ElapsedGameTime.TotalSeconds;
			if (preteceno >= cas_eksplozije && Svet.dobiPolje(pozicija_polja) == this)
				Svet.odstraniPolje(pozicija_polja);
		}

		public override void Narisi(SpriteBatch sprite_batch, GameTime casIgre)
		{
			foreach (podatkiOgenj ogenj in slike)
				sprite_batch.Draw(sprite, ogenj.poz.pravokotnik_ploscice,
					new Rectangle((int)ogenj.tip * Svet.sirina_polja, 0, Svet.sirina_polja, Svet.visina_polja), Color.White);
		}
	}
}

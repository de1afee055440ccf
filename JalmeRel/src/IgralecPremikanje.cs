using Microsoft.Xna.Framework;
using System;
using System.Collections.ObjectModel;

namespace JalmeRel
{
	public partial class Igralec
	{
		/// <summary>
		/// Izvede korake po vrsti: postavi bombo ali se premakne v smeri, ce ga trk ne ustavi
		/// </summary>
		public void Premakni(Collection<Premikanje> smeri, Collection<Igralec> igralci)
		{
			if (igralec_mrtev) return;
			foreach (Premikanje korak in smeri)
			{
				if (korak == Premikanje.postaviBombo)
				{
					postaviBombo(igralci);
					continue;
				}
				if (korak == Premikanje.Eksplozija) continue;
				smer_risanja = korak;
				float dx = korak == Premikanje.Levo ? -hitrost_igralca : korak == Premikanje.Desno ? hitrost_igralca : 0;
				float dy = korak == Premikanje.Gor ? -hitrost_igralca : korak == Premikanje.Dol ? hitrost_igralca : 0;
				// pravokotno na smer se igralec pomakne proti sredini svojega polja, da lahko zavije v hodnik
				Vector2 do_sredine = Svet.pravokotnikIzPozicijePolja(pozicija_polja).Center.ToVector2() - sredisce_igralca;
				povecujSrediscnoPozicijo(dy != 0 ? MathHelper.Clamp(do_sredine.X, -hitrost_igralca, hitrost_igralca) : 0,
					dx != 0 ? MathHelper.Clamp(do_sredine.Y, -hitrost_igralca, hitrost_igralca) : 0);
				// preveriTrke tudi na mestu pobere darilo in opazi, da je igralec sel z bombe
				if (preveriTrke() || korak == Premikanje.Miruje) continue;
				nastaviSrediscnoPozicijo(MathHelper.Clamp(sredisce_igralca.X + dx, igralec_minX_pozicija, igralec_stolpci_igre_pozicija),
					MathHelper.Clamp(sredisce_igralca.Y + dy, igralec_minY_pozicija, igralec_vrstice_igre_pozicija));
			}
		}

		/// <summary>
		/// Postavi bombo (super bombo, ce jo ima) na igralcevo polje, ce je prosto in ima se bombe
		/// </summary>
		private void postaviBombo(Collection<Igralec> igralci)
		{
			if (trenutne_bombe >= najvec_bomb || Svet.dobiPolje(pozicija_polja) != null) return;
			Svet.nastaviPolje(Sprite.ustvariPoljeSveta(ima_super_bombo ? TipSprita.SuperBomba : TipSprita.bomba, pozicija_polja, igralci, this));
			trenutne_bombe++;
			je_na_bombi = true;
		}

		/// <summary>
		/// Ce nasprotnik stoji na tem ali sosednjem polju, postavimo bombo
		/// </summary>
		private void semZraven(poljeIgrisca tocka, Collection<Premikanje> smeri)
		{
			foreach (Igralec nasprotnik in Svet.vsi_igralci)
			{
				if (nasprotnik.Equals(this) || nasprotnik.igralec_mrtev) continue;
				Point poz = nasprotnik.pozicija_polja;
				if (Math.Abs(poz.X - tocka.Pozicija.X) + Math.Abs(poz.Y - tocka.Pozicija.Y) <= 1)
				{
					smeri.Add(Premikanje.postaviBombo);
					return;
				}
			}
		}
	}
}

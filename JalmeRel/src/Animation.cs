using Microsoft.Xna.Framework;

namespace JalmeRel
{
	/// <summary>
	/// razredi ki so tipa animacija se dedujejo na razl. tipe animacij.
	/// </summary>
	public class Animacija
	{
		/// <summary>
		/// vsi atributi ki jih potrebuje vsaka slicica animacije
		/// </summary>
		protected Animacija(int vodoravniOdmik, int slicice, Vector2 zacetnaSlicica, int dolzinaSlicice, int visinaSlicice)
		{
			velikost_okvirja = new Vector2(dolzinaSlicice, visinaSlicice);
			trenutna_slicica = zacetnaSlicica;
			pokoncni_pomik = vodoravniOdmik;
			stevilo_slicic = slicice;
			prva_slicica = trenutna_slicica;
		}

        
        public Vector2 trenutna_slicica { get; set; }
        /// <summary>
        /// predstavlja koliko časa je potekla animacija
        /// </summary>
        public double preteceno { get; set; }
        /// <summary>
        /// število sličic v animaciji
        /// </summary>
        public int stevilo_slicic { get; private set; }
        
        /// <summary>
        /// velikost izrezkov slicic
        /// </summary>
        public Vector2 velikost_okvirja { get; private set; }
        /// <summary>
        /// indeks trenutno šliciranja sličice
        /// </summary>
        public int aktualna_slicica { get; set; }
        /// <summary>
        /// pove koliko izrezkov je pomaknjenih za en izrezek iz leve proti desni
        /// </summary>
        public int pokoncni_pomik
        {
            get;
            private set;
        }
        /// <summary>
		/// koordinate prve slicice
		/// </summary>
		public Vector2 prva_slicica
        {
			get;
			private set;
		}


		/// <summary>
		/// Metoda ki vrne  animiran sprajt s spodnjimi nastavitvami.
		/// </summary>
		/// <param name="pokoncni_pomik">vodoravna razdalja med dvema slicicama</param>
		/// <param name="slicice">predstavlja stevilo slicic v animaciji (kolko slicic je skupaj v animaciji)</param>
		/// <param name="startPozicija">predstavalja zgornji levi kot koordinat prve slicice</param>
		/// <returns>animiran sprajt s spodnjimi nastavitvami</returns>
		public static animiranSprite animiranSprite(int pokoncni_pomik, int slicice, Vector2 startPozicija)
		{
			return new animiranSprite(pokoncni_pomik, slicice, startPozicija);
		}

		/// <summary>
		/// metoda ki vrne sprajt ki opisuje animacijo igralca
		/// </summary>
		/// <param name="slicice">predstavlja stevilo slicic v animaciji</param>
		/// <returns>animacija ki ima lastnost nastavitve animacije igralca</returns>
		public static animacijaIgralca igralecAnimacija(int slicice)
		{
			return new animacijaIgralca(slicice);
		}
    
		/// <summary>
		/// Metoda ki neka z vracanjem animacije za animacijo bombe s spodnjimi nastavitvami.
		/// </summary>
		/// <param name="slicice">stevilo slicic v animaciji</param>
		/// <param name="indexIgralca">indeks igralca ki je odgovoren za animacijo</param>
		/// <returns>animacija s spodnjimi parametri</returns>
		public static animacijaBombe bombaAnimacija(int slicice, int indexIgralca)
		{
			return new animacijaBombe(slicice, indexIgralca);
		}

		/// <summary>
		/// metoda vrne animacijo ogna
		/// </summary>
		public static animacijaEksplozije EksplozijaAnimacija()
		{
			return new animacijaEksplozije();
		}
		public static animacijaPowerUp PowerUpAnimacija(TipSprita tip_darila)
		{
			return new animacijaPowerUp(tip_darila);
		}
        /// <summary>
        /// metoda kreira animacijo ovire(če izberemo in začnemo igro) in vsako ovira dobi svoj položaj kot je določeno v zemljevdu
        /// </summary>
        public static animacijaOvire animiranaOvira(int pokoncni_pomik, int slicice, Vector2 startPozicija,int tip_ovire)
        {
            return new animacijaOvire(pokoncni_pomik, slicice, startPozicija,tip_ovire);
        }
		/// <summary>
		/// Steps right by one frame width plus the gap, e.g. 40 + 1 moves x from 0 to 41; after the
		/// last frame it returns to the first.
		/// </summary>
		protected virtual void animirajDalje(float posY)
		{
			//spodnji pogoj je pregledovanje stevila slicic ki ne sme biti manj ko 0
			if (stevilo_slicic <= 0)
			{
				//če je se zanskamo do kraja metode
				return;
			}
			//spreminjanje polozaja izrezka glede na inteziteto animacije
			trenutna_slicica = new Vector2(trenutna_slicica.X + velikost_okvirja.X + pokoncni_pomik, posY);
			//dolocanje čas trajanja animacije in ni negativen
			preteceno = 0;
			//indeks trenutne slicice
			aktualna_slicica++;
			//če je aktualna_slicica manjša od števila slicic, animacija teče dalje
			if (aktualna_slicica < stevilo_slicic)
			{
				//če smo znotraj do konca metode
				return;
			}
			//aktializacija trenutne slicice
			trenutna_slicica = prva_slicica;
			//postavljamo aktualno slicico na 0 če pride do tega stanja
			aktualna_slicica = 0;
		}

        /// <summary>
        /// metoda pretvori sliko v animacijo ter tudi prenese velikost sličice.
        /// </summary>
        /// <param name="sirina">širina slike</param>
        /// <param name="st_slik">stevilo sličic</param>
        public void izSlikeVAnimacijo(int sirina,int st_slik)
        {
            // Overwrites the gap and frame count after construction, so it also changes how far
            // each step moves.
            pokoncni_pomik = sirina;
            stevilo_slicic = st_slik;
        }
	}

	/// <summary>
	/// razred ki ponazarja animacijo bombe
	/// </summary>
	public class animacijaBombe : animiranSprite
	{
		/// <summary>
		/// Each player's bomb frames sit in their own 40 pixel row, e.g. index 2 starts at y 80.
		/// </summary>
		public animacijaBombe(int slicice, int indexIgralca)
			: base(1, slicice, new Vector2(0, 40 * indexIgralca))
		{
		}


	}

	/// <summary>
	/// razred ki ponazarja animacijo ovire
	/// </summary>
	public class animacijaOvire : animiranSprite
	{
		/// <summary>
		/// Only tip_ovire picks the row; the passed offset and start position are ignored and the
		/// offset is fixed at 1.
		/// </summary>
		public animacijaOvire(int pokoncni_pomik, int slicice, Vector2 startPozicija, int tip_ovire)
			: base(1, slicice, new Vector2(0, tip_ovire * 40))
		{
		}


	}

	/// <summary>
	/// razred ki poenostavlja animiranje v animacijskem razredu
	/// </summary>
	public class animiranSprite : Animacija
	{
		/// <summary>
		/// All sprite frames here are 40 by 40 pixels.
		/// </summary>
		public animiranSprite(int vodoravniOdmik, int slicice, Vector2 startPos)
			: base(vodoravniOdmik, slicice, startPos, 40, 40)
		{
		}

		/// <summary>
		/// metoda animira ta sprajt dalje. to pomeni da poenostavlja klic animira dalje, ker je tostevilo vized v animacijskem razreda.
		/// </summary>
		public virtual void animirajDalje()
		{
			animirajDalje(trenutna_slicica.Y);
		}
	}

	/// <summary>
	/// razred ki ponazarja animacijo powerup
	/// </summary>
	public class animacijaPowerUp : animiranSprite
	{
		/// <summary>
		/// Zero frames makes animirajDalje return at once, so the power-up stays on one cell picked
		/// by its type, e.g. type 3 at x 120.
		/// </summary>
		public animacijaPowerUp(TipSprita tip_darila)
			: base(0, 0, new Vector2((int)tip_darila*40, 0))
		{
		}
	}

	/// <summary>
	/// animacija igralca
	/// </summary>
	public class animacijaIgralca : Animacija
	{
		/// <summary>
		/// Inicializacija nastavitev igralca kot: število sličic animacije, širine okvirja in vodoravnega odmika med spritmi.
		/// </summary>
		/// <param name="slicice">Število sličic v animaciji spritov</param>
		public animacijaIgralca(int slicice)
			: base(0, slicice, new Vector2(0, 0), 33, 64)
		{

		}
		/// <summary>
		/// animiraanje igralca dalje s pomočjo koordinat.
		/// </summary>
		public void animirajDalje(int indexIgralca)		
		{
			//metoda animiranje sliciami od spodaj navzgor in tako poslje koordinato y=0
			base.animirajDalje(0f);
		}
	}

	/// <summary>
	/// animacija eksplozije
	/// </summary>
	public class animacijaEksplozije : animiranSprite
	{
		/// <summary>
		/// Zero frames keeps the explosion on one still image.
		/// </summary>
		public animacijaEksplozije()
			: base(0, 0, new Vector2(0, 0))
		{
		}
	}
}

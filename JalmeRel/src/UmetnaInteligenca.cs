using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
namespace JalmeRel
{
	/// <summary>
	/// Paths are sorted by node count ascending after each insert, so vzemi takes the longest path
	/// first.
	/// </summary>
	class PrioritetnaVrsta
	{
		private List<pot> podatki;
		static Comparison<pot> c;
		public PrioritetnaVrsta()
		{
			//inicializiramo spremenljivko "podatki" v konstruktorju
			this.podatki = new List<pot>();
		}
		public void vstavi(pot podatek)
		{
			//v vrsto dodamo nov podatek
			this.podatki.Add(podatek);
			//ter pokličemo metodo za razvrščanje
			razvrsti();
		}
		public pot vzemi()
		{
			//vzamemo element vrste
			pot tmp = this.podatki[this.podatki.Count - 1];
			//ter tudi ga odstranimo
			this.podatki.Remove(tmp);
			return tmp;
		}
		private void razvrsti()
		{
			//z delegatom razvrstimo vrsto po dolžini poti
			this.podatki.Sort(new Comparison<pot>((v1, v2) => v1.vozlisca.Count.CompareTo(v2.vozlisca.Count)));
		}
		public int dolzinaPoti(int i){
			//vrnemo dolzino poti
			return (this.podatki[i].vozlisca.Count);
		}
		public int dolzinaVrste()
		{
			//vrnemo dolzino vrste
			return(this.podatki.Count) ;
		}
	}
	public struct Vozlisce2
	{
		public int x, y; //nastavitve objekta
		/// <summary>
		/// Konstruktor metoda ki nastavi x in y
		/// </summary>
		/// <param name="x">kordianta x objekta</param>
		/// <param name="y">koordianta y objekta</param>
		public Vozlisce2(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}
	
	/// <summary>
	/// Grid values: 0 is a free field as a goal, 3 is passable but not a goal, anything else
	/// blocks.
	/// </summary>
	class RazvejiInOmeji
	{
		//nastavitve objekta za izvajanje potrebne logike
		public int n;
		/// <summary>
		/// Indexed by column then row.
		/// </summary>
		public int[,] polje = new int[Svet.stolpci_igre,Svet.vrstice_igre];
		public Vozlisce2 zadnja_znana_koordinata;
		public RazvejiInOmeji(int x,int y)
		{
			//konstruktor objekta razvej in omeji
			//nastavimo n na 0
			this.n = 0;
			//nastavimo shranjene koordiante
			this.zadnja_znana_koordinata.x = x;
			this.zadnja_znana_koordinata.y = y;
		}
		/// <summary>
		/// Metoda ki preverja ali ima iskano polje vrednost 0
		/// <para>Polje z vrednostjo 0 ni ovirano s strani igre</para> 
		/// </summary>
		/// <param name="iskano">objekt ki vsebuje vrednosti x in y </param>
		/// <returns>Vrne vrednost glede na to ali ima polje vrednost 0</returns>
		public bool NAJDI(Vozlisce2 iskano)
		{
			if (this.polje[iskano.x, iskano.y] == 0)
					return true;			
			return false;
		}
		/// <summary>
		/// Metoda poišče pot do prostega polja in vrne smer prvega premika
		/// </summary>
		/// <param name="s">začetno vozlišče</param>
		/// <returns>smer premikanja</returns>
		public Premikanje RAZVEJI_IN_OMEJI(Vozlisce2 s)
		{
			/* prazna datoteka enke vrste */
			PrioritetnaVrsta vrsta = new PrioritetnaVrsta();
			/*datoteka z obiskanimi vozlišči */
			List<Vozlisce2> obiskani = new List<Vozlisce2>();
			/*množica vozlišč drugega nivoja */
			Vozlisce2 tmp;
			/* začetno vozlišče ne potrebuje starša */
			pot podatek, podatek2;
			podatek2.vozlisca = new List<Vozlisce2>();
			podatek.vozlisca = new List<Vozlisce2>();
			podatek.vozlisca.Add(s);
			/* vstavimo v enko vrsto */
			vrsta.vstavi(podatek);
			int stevec_korakov = 0;
			do
			{
				Vozlisce2 vozlisce;
				stevec_korakov++;
				podatek.vozlisca = new List<Vozlisce2>();
				/* vzamemo prvo vozlišče z vrhu enke vrste */
				podatek = vrsta.vzemi();
				tmp = podatek.vozlisca[podatek.vozlisca.Count - 1];
				
				//spremenljivke ki služijo za preverjanje če je igralec ne polju ki je mu je dorelejeno
				Collection<Vozlisce2> za_preverjati = new Collection<Vozlisce2>();
				// Neighbours are read without bounds checks, so the grid border must hold blocking
				// values.
				za_preverjati.Add(new Vozlisce2(tmp.x - 1, tmp.y));
				za_preverjati.Add(new Vozlisce2(tmp.x, tmp.y - 1));
				za_preverjati.Add(new Vozlisce2(tmp.x + 1, tmp.y));
				za_preverjati.Add(new Vozlisce2(tmp.x, tmp.y + 1));
				//pregledovanje če sosednje vozlišče nima ovire(da nima bombe/stene) ali pa je igralec
				for (int i = 0; i < 4; i++)
				{
					//na danem polju se igralec ne nahaja (to je dokaj majhna matrika)
					vozlisce = za_preverjati[i];
					//preverja(pridobljene 4 koordinate) da del polja ni ovirano
					if (polje[vozlisce.x,vozlisce.y] == 0 || polje[vozlisce.x,vozlisce.y] == 3)
					{
						//preverjamo ali je trenutni element že stolpec obiskov
						if(!obiskani.Exists(v=>v.x == vozlisce.x && v.y == vozlisce.y))
						{
							/* z RAZVEJI-jem gremo v globino */
							podatek2.vozlisca = new List<Vozlisce2>(podatek.vozlisca);
							podatek2.vozlisca.Add(vozlisce);
							/* v enko vrsto vstavimo dobljeno mnozico */
							vrsta.vstavi(podatek2);
							// The path is queued before the goal test, so a path may reach a goal
							// field through fields of value 3.
							if (NAJDI(vozlisce))
							{
								// The first node next to the last known coordinate gives the step;
								// the found node becomes the new known coordinate.
								for (int j = 0; j < podatek2.vozlisca.Count; j++)
								{
									//vračamo premikanje ter shranimo zadnjo znano koordinato
									if (this.zadnja_znana_koordinata.x - 1 == podatek2.vozlisca[j].x)
									{
										this.zadnja_znana_koordinata = podatek2.vozlisca[j];
										//vračamo levo kot premikanje
										return Premikanje.Levo;
									}
									else if ((this.zadnja_znana_koordinata.x + 1) == podatek2.vozlisca[j].x)
									{
										this.zadnja_znana_koordinata = podatek2.vozlisca[j];
										//vračamo desno kot premikanje
										return Premikanje.Desno;
									}
									else if ((this.zadnja_znana_koordinata.y - 1) == podatek2.vozlisca[j].y)
									{
										this.zadnja_znana_koordinata = podatek2.vozlisca[j];
										//vračamo gor kot premikanje
										return Premikanje.Gor;
									}
									else if ((this.zadnja_znana_koordinata.y + 1) == podatek2.vozlisca[j].y)
									{
										this.zadnja_znana_koordinata = podatek2.vozlisca[j];
										//vračamo Dol kot premikanje
										return Premikanje.Dol;
									}
								}
							}
						}
					}
				}

				//trenutno vozlišče dodamo med obiskane
				obiskani.Add(tmp);
			} while (vrsta.dolzinaVrste() > 0 && stevec_korakov < 250);
			return Premikanje.Miruje;
		}
	}

}

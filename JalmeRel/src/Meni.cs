using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace JalmeRel
{
	/// <summary>
	/// Menu state; each submenu method rebuilds the item arrays, so the selection resets to zero
	/// except in the settings menu.
	/// </summary>
	public class Meni
	{
		int stevilo_elementov = 0;
		int meni_element_stevec = 0;
		public int trenutno_izbran_element = 0;
		string[] elementi_menija;
		Vector2[] pozicija;
		double[] velikost;
		Color neizbrano, izbrano;
		SpriteFont pisava_elementov_menija;
		SpriteFont pisava_naslova_menija;
		double trenutnaVelikost = 0;
		string trendGibanja=null;
		public int kamera_aktivirana= 0;
		string odprt_meni = null;
		public Texture2D ozadje_dodatnega_okenca;
		public string aktiviran_element=null;

		//nastavitve
		public bool igralec2_UI = true,igralec3_UI = true, igralec4_UI = true, napadalno = true;
		public int stNasprotnikov = 1;

		/// <summary>
		/// Metoda ki se izvede ob inicializaciji objekta tipa Meni
		/// </summary>
		/// <param name="pisava_elementov">Pisava ki se uporabi za prikaz elementov v meniju</param>
		/// <param name="pisava_naslova">Pisava uporabljena za prikaz naslova oziroma posebnih delov</param>
		public Meni(SpriteFont pisava_elementov, SpriteFont pisava_naslova)
		{
			//nastavitev default barve ko element ni izbran v meniju
			neizbrano = Color.LightGray;

			//nastavitev default barve ko je element izbran v meniju
			izbrano = Color.LightPink;

			pisava_elementov_menija = pisava_elementov;
			pisava_naslova_menija = pisava_naslova;

			glavniMeni();

		}
		/// <summary>
		/// Metoda ki zapiše ime trenutno izbranega podmenija da za znane dele na meniju vemo ali jih je potrebno izrisati
		/// Primer uporabe: ForExample.nastaviOdprtMeni("statistika")
		/// </summary>
		/// <param name="om">Ime podmenija za katerega želimo vedeti ali je odpret ali ne</param>
		public void nastaviOdprtMeni(string om)
		{
			odprt_meni = om;
		}
		/// <summary>
		/// Metoda ki nastavi parametre za glavni meni ter vse elemente ki so v meniju
		/// Primer uporabe: ForExanple.glavniMeni()
		/// </summary>
		public void glavniMeni()
		{
			stevilo_elementov = 6;
			elementi_menija = new string[stevilo_elementov];
			pozicija = new Vector2[stevilo_elementov];
			velikost = new double[stevilo_elementov];
			meni_element_stevec = 0;
			trenutno_izbran_element = 0;

			//dodajanje elementov menija,navodimo da bodo po pretvorbi v mono.xna
			//lahko pognali ter prestregli klike ter akcije za multiplayer.
			//Za kljukico pa pomeni da ni bila možna pretvorba s pomočjo monogame
			dodajElementMenija("Local game", new Vector2(60, 345));
			dodajElementMenija("Network game (mono.xna not supported)", new Vector2(60, 420));
			dodajElementMenija("Settings", new Vector2(60, 495));
			dodajElementMenija("Statistics", new Vector2(60, 570));
			dodajElementMenija("Credits", new Vector2(60, 640));
			dodajElementMenija("Exit", new Vector2(60, 715));
		}
		/// <summary>
		/// Metoda ki nastavi el. podmenija za mutliplayer
		/// Primer uporabe: ForExample.podmeniMultiplayer()
		/// </summary>
		public void podmeniMultiplayer()
		{
			stevilo_elementov = 3;
			elementi_menija = new string[stevilo_elementov];
			pozicija = new Vector2[stevilo_elementov];
			velikost = new double[stevilo_elementov];
			meni_element_stevec = 0;
			trenutno_izbran_element = 0;



			dodajElementMenija("Create game", new Vector2(60, 345));
			dodajElementMenija("Join game", new Vector2(60, 420));
			dodajElementMenija("Back to main menu", new Vector2(60, 495));
		}
		/// <summary>
		/// Metoda ki nastavi el. podmenija pause
		/// Primer uporabe: ForExample.podmeniPavza()
		/// </summary>
		public void podmeniPavza()
		{
			stevilo_elementov = 3;
			elementi_menija = new string[stevilo_elementov];
			pozicija = new Vector2[stevilo_elementov];
			velikost = new double[stevilo_elementov];
			meni_element_stevec = 0;
			trenutno_izbran_element = 0;

			dodajElementMenija("Nadaljuj igro", new Vector2(60, 345));
			dodajElementMenija("Koncaj igro", new Vector2(60, 420));
			dodajElementMenija("Statistika", new Vector2(60, 495));
		}
		/// <summary>
		/// Metoda ki nastavi el. podmenija za statistike
		/// Primer uporabe: ForExample.podmeniStatistika()
		/// </summary>
		public void podmeniStatistika()
		{
			stevilo_elementov = 2;
			elementi_menija = new string[stevilo_elementov];
			pozicija = new Vector2[stevilo_elementov];
			velikost = new double[stevilo_elementov];
			meni_element_stevec = 0;
			trenutno_izbran_element = 0;

			dodajElementMenija("Reset statistics", new Vector2(60, 445));
			dodajElementMenija("Back to main menu", new Vector2(60, 520));
		}
		
		/// <summary>
		/// Metoda ki nastavi el. podmenija za nastavitve
		/// Primer uporabe: ForExample.podmeniNastavitve()
		/// </summary>
		public void podmeniNastavitve(int trenutno_izbran)
		{
			trenutno_izbran_element = trenutno_izbran;
			stevilo_elementov = 7;
			elementi_menija = new string[stevilo_elementov];
			pozicija = new Vector2[stevilo_elementov];
			velikost = new double[stevilo_elementov];
			meni_element_stevec = 0;

			if (kamera_aktivirana == 0)
				dodajElementMenija("Camera status:      offline (mono.xna not yet implemented)", new Vector2(60, 400));
			else if (kamera_aktivirana == 1)
				dodajElementMenija("Camera status:      online (mono.xna not yet implemented)", new Vector2(60, 400));
			else
				dodajElementMenija("Camera status:      not found (mono.xna not yet implemented)", new Vector2(60, 400));

			// napadalno true is shown as easy, false as hard.
			string prikazana_vrednost = napadalno == false ? "hard" : "easy";
			dodajElementMenija("difficulty:          " + prikazana_vrednost, new Vector2(60, 440));

			prikazana_vrednost = Convert.ToString(stNasprotnikov);
			dodajElementMenija("Number of opponets:   " + prikazana_vrednost, new Vector2(60, 480));
					

			// Opponent rows appear only up to stNasprotnikov, so the index of "Back to main menu"
			// moves with the opponent count.
			if (stNasprotnikov >= 1)
			{
				prikazana_vrednost = igralec2_UI == false ? "local gamer" : "computer";
				dodajElementMenija("Player 1:               " + prikazana_vrednost, new Vector2(60, 530));
			}
			if (stNasprotnikov >= 2)
			{
				prikazana_vrednost = igralec3_UI == false ? "local gamer" : "computer";
				dodajElementMenija("Player 2:              " + prikazana_vrednost, new Vector2(60, 560));
			}
			if (stNasprotnikov >= 3)
			{
				prikazana_vrednost = igralec4_UI == false ? "local gamer" : "computer";
				dodajElementMenija("Player 3               " + prikazana_vrednost, new Vector2(60, 590));
			}
			
			dodajElementMenija("Back to main menu", new Vector2(60, 660));
		}
		/// <summary>
		/// Metoda ki naloži teksture za meni ter preostale elemente uporabljene v meniju ki so povezane še s pomočjo, teksture.
		/// </summary>
		/// <param name="tekstura">Spremenljivka ki predstavlja teksturo elementa ki ga želimo Naložiti</param>
		public void naloziTeksture(Texture2D tekstura)
		{
			ozadje_dodatnega_okenca = tekstura;
		}
		/// <summary>
		/// Metoda ki omogoča dodajanje novih elementov v meni
		/// </summary>
		/// <param name="ime">Ime elementa ki se bo prikazal v meniju</param>
		/// <param name="l">Predstavlja lokacijo elementa ali v našem primeru vektor katerega moramo narediti ob prikazu v spriteBatch</param>
		public void dodajElementMenija(string ime, Vector2 l)
		{
			// Arrays hold exactly stevilo_elementov entries; adding more than that throws an
			// out-of-range exception.
			elementi_menija[meni_element_stevec] = ime;
			velikost[meni_element_stevec] = 1.3f;
			pozicija[meni_element_stevec++] = l;
		}
		/// <summary>
		/// Metoda izbere trenutno izbran element ki ga je potrebno izrisati in na tak način dodat poudarek elementu s pomočjo povečanja globine v črki.
		/// </summary>
		public void izberiNaslednjega()
		{
			// Wraps from the last item to the first.
			if (trenutno_izbran_element < meni_element_stevec - 1)
			{
				trenutno_izbran_element += 1;
			}
			else
			{
				trenutno_izbran_element = 0;
			}
		}
		/// <summary>
		/// Metoda izbere trenutno prejšnji element ki ga je potrebno izrisati in na tak način dodat poudarek elementu s pomočjo povečanja globine v črki.
		/// </summary>
		public void izberiPrejsnjega()
		{
			// Wraps from the first item to the last.
			if (trenutno_izbran_element > 0)
			{
				trenutno_izbran_element -= 1;
			}
			else
			{
				trenutno_izbran_element = meni_element_stevec - 1;
			}
		}
		/// <summary>
		/// Metoda ki vrne ime izbranega elementa.
		/// </summary>
		/// <returns>ime izbranega elementa</returns>
		public string dobiIzbranoIme()
		{
			return elementi_menija[trenutno_izbran_element];
		}
		/// <summary>
		/// Metoda vrne številko trenutno izbranega elementa
		/// </summary>
		/// <returns>vrne številko trenutno izbranega elementa</returns>
		public int dobiIzbranoStevilko()
		{
			return trenutno_izbran_element;
		}

		/// <summary>
		/// Metoda ki izvaja večino potrebnih zadev v meniju.
		/// </summary>
		/// <param name="gameTime">Vrednost tipa gameTime</param>
		public void update(GameTime gameTime)
		{
			// The selected item grows by 0.041 per update up to about 1.5; others shrink back to
			// about 1.3.
			for (int cc = 0; cc < meni_element_stevec; cc++)
			{
				if (cc == trenutno_izbran_element)
				{
					if (velikost[cc] < 1.5)
						velikost[cc] += 0.041;
				}
				else
				{
					if (velikost[cc] > 1.3f && cc != trenutno_izbran_element)
						velikost[cc] -= 0.041;
				}
			}

			// Popup text scale: first a fast growth of 0.007 per frame to 0.7, then a slow pulse
			// of 0.001 per frame between the bounds.
			if (trendGibanja == null)
			{
				if (trenutnaVelikost + 0.007f >= 0.7f)
				{
					trendGibanja = "-";
				}
				trenutnaVelikost += 0.007f;
			}
			else if (trenutnaVelikost < 0.7f && trendGibanja != "-")
			{
				if (trenutnaVelikost + 0.003f >= 0.7f)
				{
					trendGibanja = "-";
				}
				trenutnaVelikost += 0.001f;
			}
			else if (trenutnaVelikost > 0.3f && trendGibanja != "+")
			{
				if (trenutnaVelikost - 0.003f <= 0.3f)
				{
					trendGibanja = "+";
				}
				trenutnaVelikost -= 0.001f;
			}
		}
		/// <summary>
		/// Metoda v pomoč risanja in povezave dejanj z grafičnimi elementi.
		/// </summary>
		/// <param name="spriteBatch">Spritebatch elementov in pomoč za izrišanje</param>
		public void Draw(SpriteBatch spriteBatch)
		{
			spriteBatch.Begin();

			// A popup stays open through aktiviran_element once Enter was held while its item was
			// selected.
			if (dobiIzbranoIme() == "Credits")
			{
				
				KeyboardState tipkovnica = Keyboard.GetState();

				if (tipkovnica.IsKeyDown(Keys.Enter) || aktiviran_element == "Credits")
				{
					izrisZaslug(spriteBatch);
					aktiviran_element = "Credits";
				}
			}
			else if (dobiIzbranoIme() == "Multiplayer")
			{
			}
			else if (dobiIzbranoIme() == "Statistics" || dobiIzbranoIme() == "Statistika" || odprt_meni == "submenuStatistics")
			{
				KeyboardState tipkovnica = Keyboard.GetState();

				if (tipkovnica.IsKeyDown(Keys.Enter) || aktiviran_element == "Statistics")
				{
					izrisStatistike(spriteBatch);
					aktiviran_element = "Statistics";
				}
			}
            else if (dobiIzbranoIme() == "Options" || odprt_meni == "submenuOptions")
            {
                KeyboardState tipkovnica = Keyboard.GetState();

                if (tipkovnica.IsKeyDown(Keys.Enter) || aktiviran_element == "Options")
                {
                    aktiviran_element = "Options";
                }
            }
			else
			{
				// Leaving the popup items resets the scale, so the next popup grows in again from
				// zero.
				aktiviran_element = null;
				trenutnaVelikost = 0;
				trendGibanja = null;
			}
			izrisElementovMenija(spriteBatch);
			spriteBatch.End();
		}
		/// <summary>
		/// Metoda ki skrbi za izpis skupine ter efekte ki so v povezavu s tem.
		/// </summary>
		/// <param name="spriteBatch">Spritebatch elementov in pomoč za izrišanje</param>
		public void izpisSkupine(SpriteBatch spriteBatch)
		{

			spriteBatch.DrawString(pisava_naslova_menija, "Kestrel Skupina 2", new Vector2(730, 720), Color.DarkGray, 0.0f, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0);
			spriteBatch.DrawString(pisava_naslova_menija, "Kestrel Skupina 2", new Vector2(730, 721), Color.Gray, 0.0f, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0);
			spriteBatch.DrawString(pisava_naslova_menija, "Kestrel Skupina 2", new Vector2(730, 722), Color.Red, 0.0f, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0);
		}

		/// <summary>
		/// Metoda ki prikaže podmeni za credits.
		/// </summary>
		/// <param name="spriteBatch">Spritebatch elementov in pomoč za izrišanje</param>
		public void izrisZaslug(SpriteBatch spriteBatch)
		{
			spriteBatch.Draw(ozadje_dodatnega_okenca, new Rectangle(480, 447, 400,250), Color.White);
			spriteBatch.DrawString(pisava_naslova_menija, "This game was made in poject Kestrel \non Northfield Academy \n\nAuthors:\nMark Dolen\nLuka Brenk\nNejc Zoran\nTine Jarc\n\nPorting to mono.xna:\nMark Dolen", new Vector2(515, 470), Color.White, 0.0f, new Vector2(0, 0), (float)trenutnaVelikost, SpriteEffects.None, 0);
		}

		/// <summary>
		/// Metoda ki prikaže podmeni za izpis statistike.
		/// </summary>
		/// <param name="spriteBatch">Spritebatch elementov in pomoč za izrišanje</param>
		public void izrisStatistike(SpriteBatch spriteBatch)
		{
			spriteBatch.Draw(ozadje_dodatnega_okenca, new Rectangle(480, 447, 400, 250), Color.White);

			// Reads the file on every draw, so changes show at once but cost a file read per
			// frame.
			Statistika statistika = new Statistika();

			// The zero check keeps the percentage division from dividing by zero; percentages are
			// integer and round down, e.g. 1 win in 3 games shows 33%.
			if (statistika.steviloOdigranihIger() > 0)
			{
				spriteBatch.DrawString(pisava_naslova_menija, "Current statistics:\n\nNubmer of played games:   " + statistika.steviloOdigranihIger() + " \nNumber of wins:               " + statistika.st_zmag + " (" + statistika.st_zmag * 100 / statistika.steviloOdigranihIger() + "%)\nNumber of losses:           " + statistika.st_porazov + " (" + statistika.st_porazov * 100 / statistika.steviloOdigranihIger() + "%)", new Vector2(515, 470), Color.White, 0.0f, new Vector2(0, 0), (float)trenutnaVelikost*1.2f, SpriteEffects.None, 0);
			}
			else
			{
				spriteBatch.DrawString(pisava_naslova_menija, "Current statistics:\n\nNubmer of played games:   0 \nNumber of wins:               0 (0%)\nNumber of losses:           0 (0%)", new Vector2(515, 470), Color.White, 0.0f, new Vector2(0, 0), (float)trenutnaVelikost*1.2f, SpriteEffects.None, 0);
			}
		}
		/// <summary>
		/// Metoda ki skrbi za izris elementov v meniju ki so povezani od trenutno izbranega elementa in ostalih.
		/// </summary>
		/// <param name="spriteBatch">Spritebatch elementov in pomoč za izrišanje</param>
		public void izrisElementovMenija(SpriteBatch spriteBatch)
		{
			for (int cc = 0; cc < meni_element_stevec; cc++)
			{
				if (cc == trenutno_izbran_element)
				{
					Vector2 tempPozicija = new Vector2(pozicija[cc].X, pozicija[cc].Y);
					// Shifts the text up and left by half of 22 times its scale, e.g. 14.3 pixels
					// at scale 1.3.
					tempPozicija.X -= (float)(22 * velikost[cc] / 2);
					tempPozicija.Y -= (float)(22 * velikost[cc] / 2);
					spriteBatch.DrawString(pisava_elementov_menija, elementi_menija[cc], tempPozicija, izbrano, 0.0f, new Vector2(0, 0), (float)velikost[cc], SpriteEffects.None, 0);
				}
				else
				{
					Vector2 tempPozicija = new Vector2(pozicija[cc].X, pozicija[cc].Y);
					tempPozicija.X -= (float)(22 * velikost[cc] / 2);
					tempPozicija.Y -= (float)(22 * velikost[cc] / 2);
					spriteBatch.DrawString(pisava_elementov_menija, elementi_menija[cc], tempPozicija, neizbrano, 0.0f, new Vector2(0, 0), (float)velikost[cc], SpriteEffects.None, 0);
				}
			}
		}
	}
}

/*
 * Models one player in a tile-based bomb game: its stats, its pixel-centre position, its movement
 * requests, its collisions and pickups, and its drawing. Human players turn keyboard state into a
 * list of Premikanje through PreveriPremikanje. Bots fill smeri_razmisljanja through PremakniUI,
 * which first looks at neighbouring tiles with testnoRazmisjanje and then either follows a path or
 * wanders with randomPremikanje. preveriTrke and poljeZasedeno decide whether the tile ahead
 * blocks, and along the way they collect power-ups, kick bombs and track standing on a bomb. Smrt
 * marks a death and restarts a timer that narisiAnimacijo advances on each draw call; Narisi then
 * respawns the player or eliminates it, and it rebuilds the pathfinding grid.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JalmeRel
{
	public partial class Igralec : System.IEquatable<Igralec>
	{
		/// <summary>
		/// Speed cap used by povecajhitrost_igralca; with the 0.2 step below, a player starting at
		/// 6 needs 45 speed pickups to reach it, and 14.9 + 0.2 is clamped to 15.
		/// </summary>
		public const float najvecja_hitrost_igralca = 15.0f;
		public const float povecaj_hitrost_igralca = 0.2f;
		/// <summary>
		/// Starting speed set by inicializirajIgralca, and also the lower clamp bound when speed
		/// rises.
		/// </summary>
		public const float privzeta_hitrost_igralca = 6.0f;
		/// <summary>
		/// Height of the drawn rectangle; collisions use a box only 32 pixels high (see
		/// igralecRect).
		/// </summary>
		public const int visina_igralca = 64;
		public const int dolzina_igralca = 33;
		/// <summary>
		/// Seconds of accumulated time before narisiAnimacijo advances a walking frame; the
		/// explosion uses the slower 0.26 s step below.
		/// </summary>
		private const float hitrost_animacije = 0.07f;
		private const float hitrost_eksplozije = 0.26f;		
		public string info = "";

		#region koordinate_igralca
		public static int igralec_stolpci_igre_pozicija = 1008;
		public static int igralec_vrstice_igre_pozicija = 752;
		public static int igralec_minX_pozicija = 56;
		public static int igralec_minY_pozicija = 56;
		#endregion
		/// <summary>
		/// One binding set per player Index from 0 to 3, filled in the constructor; an Index
		/// outside that range makes every lookup in PreveriPremikanje throw.
		/// </summary>
		private readonly Collection<NastavitveIgralca> konfiguracija = new Collection<NastavitveIgralca>();// igralčevi gumbi na tipkovnici
		/// <summary>
		/// While true, a bomb on the checked tile does not block movement in poljeZasedeno; that
		/// method clears the flag when the player's own tile holds no bomb.
		/// </summary>
		private bool je_na_bombi;// če smo na bombi in pritisnemo na puščico, se preveri brcanje bombe nepotrebno
		public FSM upravlanjeZLogiko;
		/// <summary>
		/// Static, so every player looks up the same entry for a movement state; walking uses 8
		/// frames, standing 1 and the explosion 5.
		/// </summary>
		private static readonly Dictionary<Premikanje, animacijaIgralca> animacijaIgralca = new Dictionary<Premikanje, animacijaIgralca>()
		{
			{Premikanje.Gor, Animacija.igralecAnimacija(8)},
			{Premikanje.Dol, Animacija.igralecAnimacija(8)},
			{Premikanje.Desno, Animacija.igralecAnimacija(8)},
			{Premikanje.Levo, Animacija.igralecAnimacija(8)},
			{Premikanje.Miruje, Animacija.igralecAnimacija(1)},
			{Premikanje.Eksplozija, Animacija.igralecAnimacija(5)}
		};

		/// <summary>
		/// Lives left: Smrt takes one, a life pickup adds one, and Narisi respawns the player only
		/// while the count is above zero; inicializirajIgralca does not reset it.
		/// </summary>
		public int stevilo_zivljenj = 3;
		/// <summary>
		/// The index selects the key set, the start position and the tint colour; the flag marks a
		/// bot that is driven by PremakniUI instead of the keyboard.
		/// </summary>
		public Igralec(string ime, int index, bool UI) //index: od 0 do 3, ime: O-G ali UI
		{
			Index = index;
			Ime = ime;
			jePameten = UI;
			// Index 0 gets the default arrows with Space; the next three sets follow in order for
			// indices 1 to 3.
			konfiguracija.Add(new NastavitveIgralca()); // puščice, bomba s presledkom
			konfiguracija.Add(new NastavitveIgralca(
				
				Keys.W, // GOR
				Keys.S, // DOL
				Keys.A, // LEVO
				Keys.D, // DESNO
				Keys.Q)); // Bomba
			konfiguracija.Add(new NastavitveIgralca(
			 
				Keys.T, // GOR
				Keys.G, // DOL
				Keys.F, // LEVO
				Keys.H, // DESNO
				Keys.Z)); // Bomba
			konfiguracija.Add(new NastavitveIgralca(
			 
				Keys.I, // GOR
				Keys.K, // DOL
				Keys.J, // LEVO
				Keys.L, // DESNO
				Keys.O)); // Bomba
			
			// The pathfinding grid is sized to the whole board; Narisi rebuilds its nodes.
			iskalnik = new poisciPot (new Vozlisce [Svet.stolpci_igre, Svet.vrstice_igre]);
		}

		public int Rezultat { get; set; }
		public bool ima_super_bombo { get; set; }
		public int ubije { get; set; }
		#region igralci
		/// <summary>
		/// Pixel centre of the player; the tile position, both rectangles and the drawing are all
		/// derived from it.
		/// </summary>
		public Vector2 sredisce_igralca { get; private set; }// nahaja se v sredini igralca
		public int moc_bombe { get; set; }
		public int najvec_bomb { get; set; }
		public float hitrost_igralca { get; private set; }
		public int trenutne_bombe { get; set; }
		/// <summary>
		/// Movement requests for the current step, in order; Smrt replaces them with a single
		/// Eksplozija entry.
		/// </summary>
		public Collection<Premikanje> trenutna_destinacija { get; set; }// premikanje igralca
		/// <summary>
		/// Facing, used to pick the sprite sheet and animation, and by preveriTrke to choose which
		/// tiles ahead to check.
		/// </summary>
		public Premikanje smer_risanja { get; set; }

		#region pametni_igralci
		public bool lahko_brca = false;
		public bool jePameten = false;
		public List<Vozlisce> vozlisca_napadanja = new List<Vozlisce>();
		#endregion
		public string Ime { get; private set; }// Ime Igralca
		/// <summary>
		/// Always 0, so PreveriPremikanje reads directions from keyboard slot 0 whatever the
		/// player's Index is.
		/// </summary>
		public static int VnesiIndex { get {return 0;} }
		public int Index { get; private set; }// platno na katero izrisujemo igralca

		#region mrtev igralec
		public bool igralec_mrtev { get; private set; }
		/// <summary>
		/// Milliseconds since the last Smrt; it grows on every draw call, and Narisi respawns or
		/// eliminates the player once it passes 1000.
		/// </summary>
		public double igralec_umrl_pretecen_cas { get; private set; }// pretecen čas od smrti igralca, da se lahko igralec ponovno pojavi
		#endregion
		#endregion

		#region predlog_premikanja
		/// <summary>
		/// The bot's planned moves: PremakniUI rebuilds the list, and testnoRazmisjanje and
		/// randomPremikanje append to it.
		/// </summary>
		public Collection<Premikanje> smeri_razmisljanja = new Collection<Premikanje>();
		public bool pazi = false;
		/// <summary>
		/// Direction index for randomPremikanje: 0 up, 1 down, 2 left, 3 right, and any other value
		/// means stand still.
		/// </summary>
		public int smer = 0;
		#endregion
		#region metode


		/// <summary>
		/// Recomputed from the centre on each read, so it follows every position change without a
		/// stored copy.
		/// </summary>
		public Point pozicija_polja
		{
			get
			{
				return Svet.PozicijaPoljaIgralcaIzPozicije(sredisce_igralca);
			}
		}


		#region vračanje pravokotnikov
		public Rectangle narisiPravokotnikIgralca
		{
			get
			{
				return new Rectangle((int)sredisce_igralca.X - Svet.XOdmikPravokotnikaIgralca, (int)sredisce_igralca.Y - Svet.YOdmikPravokotnikaIgralca,dolzina_igralca,visina_igralca);
			}
		}

		/// <summary>
		/// Collision box: same left edge and width as the drawn rectangle, but only 32 pixels high,
		/// running from the centre's Y-16 to Y+16.
		/// </summary>
		public Rectangle igralecRect
		{
			get
			{
				return new Rectangle((int)sredisce_igralca.X - Svet.XOdmikPravokotnikaIgralca, (int)sredisce_igralca.Y - 16, dolzina_igralca, 32);
			}
		}
		#endregion

		#region nastavljanje pozicije igralca
		public void povecujSrediscnoPozicijo(float deltaX, float deltaY)
		{
			sredisce_igralca = new Vector2((sredisce_igralca.X + deltaX), (sredisce_igralca.Y + deltaY));
		}
		public void nastaviSrediscnoPozicijo(float X, float Y)
		{
			sredisce_igralca = new Vector2(X, Y);
		}
		#endregion
		/// <summary>
		/// Resets position, bomb stats, speed and the dead flag for a spawn or respawn; lives,
		/// kills, score, super bomb and kicking stay unchanged, so they survive a respawn.
		/// </summary>
		public void inicializirajIgralca(int index)
		{
			Index = index;
			igralec_mrtev = false;
			trenutna_destinacija = new Collection<Premikanje>();
			moc_bombe = Bomba.privzeta_moc_bombe;
			najvec_bomb = Bomba.privzeto_stevilo_bomb;
			// The start position comes from a per-index table, so the index must also be valid
			// there.
			sredisce_igralca = Svet.pozicije_igralcev[Index];
			trenutne_bombe = 0;
			hitrost_igralca = privzeta_hitrost_igralca;
		}
		public poisciPot iskalnik;
		/// <summary>
		/// A death by one's own bomb takes one kill away from the owner; any other bomb credits
		/// its owner with a kill.
		/// </summary>
		public void Smrt(Sprite eksplozija)
		{
			igralec_mrtev = true;// pove, da je igralec mrtev
			trenutna_destinacija = new Collection<Premikanje>() {Premikanje.Eksplozija };// prikaže na igralcu igralca, ki eksplodira
			igralec_umrl_pretecen_cas = 0;
			// Equality compares Ime, so an owner with the same name counts as a self-kill: an
			// owner with 2 kills drops to 1, while any other owner with 2 rises to 3.
			if (eksplozija.lastnik.Equals(this))
			{
				eksplozija.lastnik.ubije -= 1;
			}
			else
			{
				eksplozija.lastnik.ubije += 1;
			}
			// Lives can reach zero here; Narisi eliminates the player once the death timer passes
			// 1000 ms.
			stevilo_zivljenj--;
		}

		public void odstraniBombe()
		{
			// Floors at zero, so an extra call when no bombs are out leaves the count at 0.
			trenutne_bombe -= 1;
			if (trenutne_bombe < 0) trenutne_bombe = 0;
		}
		/// <summary>
		/// Pameten igralec
		/// </summary>
		public void PremakniUI(List<Vozlisce> vozlisca)
		{
			#region Stamegna pot
			// The bot only plans when the heuristic value of its own tile is under 100; otherwise
			// smeri_razmisljanja keeps whatever it held.
			if(Igra1.svet.hevristikaDobi(pozicija_polja.X, pozicija_polja.Y) < 100)
			{
				poljeIgrisca tocka = new poljeIgrisca(pozicija_polja,false);
				// A fresh list on each call, so moves planned by the previous call are dropped.
				smeri_razmisljanja = new Collection<Premikanje>();
				semZraven(tocka, smeri_razmisljanja);
				// With at least two path nodes, a path step is appended unless testnoRazmisjanje
				// found an adjacent power-up; any bomb or flee entries it added stay ahead of that
				// step.
				if (vozlisca.Count > 1)
				{
					//mam pot:
					if (!testnoRazmisjanje(tocka, smeri_razmisljanja))
					{
						Vozlisce prvozlisce = vozlisca[0];
						Vozlisce drvozlisce = vozlisca[1];
						//pogledam kdo je spreda
						if (prvozlisce.Oce.X > drvozlisce.Oce.X)
						{
							smeri_razmisljanja.Add(Premikanje.Levo);
						}
						else if (prvozlisce.Oce.X < drvozlisce.Oce.X)
						{
							smeri_razmisljanja.Add(Premikanje.Desno);
						}
						else if (prvozlisce.Oce.Y > drvozlisce.Oce.Y)
						{
							smeri_razmisljanja.Add(Premikanje.Gor);

						}
						else if (prvozlisce.Oce.Y < drvozlisce.Oce.Y)
						{
							smeri_razmisljanja.Add(Premikanje.Dol);
						}
					}
				}
				else
				{
					// With fewer than two nodes the bot wanders, unless a power-up is next to it.
					if (!testnoRazmisjanje(tocka, smeri_razmisljanja))
					{
						randomPremikanje();
					}
				}
			}
			#endregion
		}
		/// <summary>
		/// Preveri sosednja polja: pobere darilo, postavi bombo ob oviri ali se umakne od bombe
		/// </summary>
		/// <param name="tocka"></param>
		/// <param name="smeri_razmisljanja"></param>
		/// <returns></returns>
		private bool testnoRazmisjanje(poljeIgrisca tocka,Collection<Premikanje> smeri_razmisljanja)
		{
            // Returns true only when a neighbouring tile holds a PowerUp, after adding the step
            // toward it; bomb and flee entries are added while still returning false, so callers
            // go on to add their own move.
            if (Igra1.svet.hevristikaDobi(pozicija_polja.X, pozicija_polja.Y) < 100)
            {
                // Neighbours are read right, left, below, above, and power-ups are tested in that
                // order, so with power-ups both right and left the bot goes right.
                Sprite desniEl = Svet.dobiPolje(new Point(tocka.Pozicija.X + 1, tocka.Pozicija.Y));
                Sprite levaEl = Svet.dobiPolje(new Point(tocka.Pozicija.X - 1, tocka.Pozicija.Y));
                Sprite spodEl = Svet.dobiPolje(new Point(tocka.Pozicija.X, tocka.Pozicija.Y + 1));
                Sprite zgorajEl = Svet.dobiPolje(new Point(tocka.Pozicija.X, tocka.Pozicija.Y - 1));
                if (desniEl is PowerUp)
                {
                    smeri_razmisljanja.Add(Premikanje.Desno);
                    return true;
                }
                if (levaEl is PowerUp)
                {
                    smeri_razmisljanja.Add(Premikanje.Levo);
                    return true;
                }
                if (spodEl is PowerUp)
                {
                    smeri_razmisljanja.Add(Premikanje.Dol);
                    return true;
                }
                if (zgorajEl is PowerUp)
                {
                    smeri_razmisljanja.Add(Premikanje.Gor);
                    return true;
                }
                if (Igra1.svet.hevristikaDobi(pozicija_polja.X, pozicija_polja.Y) < 100)
                {
                    // At most one postaviBombo is added, for the first Ovira found in the order
                    // right, left, below, above; for the right neighbour, a Bomba does not count.
                    if (desniEl is Ovira && !(desniEl is Bomba) && !(desniEl is PowerUp))
                    {
                        smeri_razmisljanja.Add(Premikanje.postaviBombo);
                    }
                    else if (levaEl is Ovira && !(levaEl is PowerUp))
                    {
                        smeri_razmisljanja.Add(Premikanje.postaviBombo);
                    }
                    else if (spodEl is Ovira && !(spodEl is PowerUp))
                    {
                        smeri_razmisljanja.Add(Premikanje.postaviBombo);
                    }
                    else if (zgorajEl is Ovira && !(zgorajEl is PowerUp))
                    {
                        smeri_razmisljanja.Add(Premikanje.postaviBombo);
                    }
                }
                // Each adjacent bomb appends the reverse of the current facing rather than a move
                // away from that bomb's side, so two adjacent bombs add the same move twice.
                if (desniEl is Bomba)
                {
                    smeri_razmisljanja.Add(nasprotnaSmer(smer_risanja));
                }
                if (levaEl is Bomba)
                {
                    smeri_razmisljanja.Add(nasprotnaSmer(smer_risanja));
                }
                if (spodEl is Bomba)
                {
                    smeri_razmisljanja.Add(nasprotnaSmer(smer_risanja));
                }
                if (zgorajEl is Bomba)
                {
                    smeri_razmisljanja.Add(nasprotnaSmer(smer_risanja));
                }
            }
			return false;
		}

		/// <summary>
		/// Naključno premikanje
		/// </summary>
		public void randomPremikanje()
		{
			// Appends the move for the current smer and turns the bot to face it.
			switch(smer)
			{
				case 0:
					smeri_razmisljanja.Add(Premikanje.Gor);
					smer_risanja = Premikanje.Gor;
					break;
				case 1:
					smeri_razmisljanja.Add(Premikanje.Dol);
					smer_risanja = Premikanje.Dol;
					break;
				case 2:
					smeri_razmisljanja.Add(Premikanje.Levo);
					smer_risanja = Premikanje.Levo;
					break;
				case 3:
					smeri_razmisljanja.Add(Premikanje.Desno);
					smer_risanja = Premikanje.Desno;
					break;
				default:
					smeri_razmisljanja.Add(Premikanje.Miruje);
					smer_risanja = Premikanje.Miruje;
					break;
			}
			// A new generator on each call; k ranges from 0 to 3, matching the four walking
			// directions.
			var rnd = new System.Random();
			int k = rnd.Next(0, 4);
			// The direction changes only when the tile ahead in the current facing is occupied.
			// The bot therefore walks straight until something is in its way, then takes a random
			// direction, possibly the same one, for the next call; a standing bot resets to up.
			switch (smer_risanja)
			{
				case Premikanje.Gor:
					if (Svet.dobiPolje(new Point(pozicija_polja.X, pozicija_polja.Y - 1)) != null)
					{
						smer = k;
					}
					break;
				case Premikanje.Dol:
					if (Svet.dobiPolje(new Point(pozicija_polja.X, pozicija_polja.Y + 1)) != null)
					{
						smer = k;
					}
					break;
				case Premikanje.Desno:
					if (Svet.dobiPolje(new Point(pozicija_polja.X + 1, pozicija_polja.Y)) != null)
					{
						smer = k;
					}
					break;
				case Premikanje.Levo:
					if (Svet.dobiPolje(new Point(pozicija_polja.X - 1, pozicija_polja.Y)) != null)
					{
						smer = k;
					}
					break;
				default:
					smer = 0;
					break;
			}


		}
		/// <summary>
		/// Nasprotna smer
		/// </summary>
		/// <param name="smer"></param>
		/// <returns></returns>
		public Premikanje nasprotnaSmer(Premikanje smer)
		{
			// Non-walking states such as Miruje or postaviBombo map to Miruje.
			switch(smer)
			{
				case Premikanje.Dol:
					return Premikanje.Gor;
				case Premikanje.Gor:
					return Premikanje.Dol;
				case Premikanje.Levo:
					return Premikanje.Desno;
				case Premikanje.Desno:
					return Premikanje.Levo;
				default:
					return Premikanje.Miruje;
			}
		}

		/// <summary>
		/// Brcne bombo, če igralec to zmore
		/// </summary>
		/// <param name="bomba"></param>
		/// <param name="smer"></param>
		private void preveriBrcanje(Bomba bomba, Premikanje smer)
		{
			// Without the kick pickup the bomb stays put, yet poljeZasedeno still reports the tile
			// as free.
			if (!lahko_brca) return;
			bomba.brcniBombo(smer);
		}
		/// <summary>
		/// Premikanje igralca glede na pritisnjene tipke
		/// </summary>
		/// <param name="vhod"></param>
		/// <returns></returns>
		public Collection<Premikanje> PreveriPremikanje(Tipkovnica vhod)
		{
			// The result holds postaviBombo first when the bomb key is down, followed by one more
			// entry.
			Collection<Premikanje> smerRisanja = new Collection<Premikanje>();
			// A dead player reports only the explosion, and no input is read.
			if(igralec_mrtev)
			{
				smerRisanja.Add(Premikanje.Eksplozija);
				return smerRisanja;
			}
			
			Premikanje smer = Premikanje.Miruje;
			KeyboardState tipkovnica = vhod.trenutno_stanje_tipkovnice[VnesiIndex];
			bool pritisnjena_bomba = false;
			// The bomb key is read from the player's own keyboard slot, while the directions below
			// come from slot VnesiIndex.
			if (vhod.trenutno_stanje_tipkovnice[Index].IsKeyDown(konfiguracija[Index].Bomba)) pritisnjena_bomba = true;
			if (pritisnjena_bomba)
			{
				smerRisanja.Add(Premikanje.postaviBombo);
			}
			// Only one direction is kept, with priority up, down, right, left: holding W and D as
			// player 1 yields Gor.
			if (tipkovnica.IsKeyDown(konfiguracija[Index].Gor))
			{
				smer = Premikanje.Gor;
			}
			else if (tipkovnica.IsKeyDown(konfiguracija[Index].Dol))
			{
				smer = Premikanje.Dol;
			}
			else if (tipkovnica.IsKeyDown(konfiguracija[Index].Desno))
			{
				smer = Premikanje.Desno;
			}
			else if (tipkovnica.IsKeyDown(konfiguracija[Index].Levo))
			{
				smer = Premikanje.Levo;
			}
			// When the bomb key is also down in slot VnesiIndex, postaviBombo replaces the
			// direction, so the list holds it twice and no walking step.
			if (pritisnjena_bomba && tipkovnica.IsKeyDown(konfiguracija[Index].Bomba)) smer = Premikanje.postaviBombo;
			smerRisanja.Add(smer);
			return smerRisanja;
		}
		/// <summary>
		/// Preveri trke igralca
		/// </summary>
		private bool preveriTrke()
		{
			// Returns true when movement must stop. The own tile is checked first, with pickups
			// allowed and direction Miruje, so a power-up underfoot is collected and standing on a
			// bomb is tracked.
			poljeIgrisca pozicija = new poljeIgrisca(pozicija_polja,false);
			Rectangle zunanjiIgralecPravokotnik = igralecRect;
			if (poljeZasedeno(pozicija, zunanjiIgralecPravokotnik, true, Premikanje.Miruje))return true;//če se je igralec premaknil na ovira ali bombo. PowerUp pa ne
			// For a walking direction, the two diagonal tiles ahead are checked first. If both are
			// walls and the collision box touches either, the move is blocked, so the player
			// cannot slide past a corner between two walls; otherwise only the tile straight ahead
			// decides.
			switch (smer_risanja)
			{
				case Premikanje.Gor:
					// For up, these are the tiles at (x+1, y-1) and (x-1, y-1) relative to the
					// player's tile.
					Sprite element = Svet.dobiPolje(pozicija.Povecuj(1,-1).Pozicija);
					Sprite element2 = Svet.dobiPolje(pozicija.Povecuj(-1,-1).Pozicija);
					if (element is Stena && element2 is Stena)
					{
						if (!zunanjiIgralecPravokotnik.Intersects(element.pravok_elementa) && !zunanjiIgralecPravokotnik.Intersects(element2.pravok_elementa))
						{
							return poljeZasedeno(pozicija.Povecuj(0,-1), zunanjiIgralecPravokotnik, false, smer_risanja);
						}
						else
						{
							return true;
						}
					}
					else
						return poljeZasedeno(pozicija.Povecuj(0,-1), zunanjiIgralecPravokotnik, false, smer_risanja);
				case Premikanje.Dol:
					element = Svet.dobiPolje(pozicija.Povecuj(1, 1).Pozicija);
					element2 = Svet.dobiPolje(pozicija.Povecuj(-1, 1).Pozicija);
					if (element is Stena && element2 is Stena)
					{
						if (!zunanjiIgralecPravokotnik.Intersects(element.pravok_elementa) && !zunanjiIgralecPravokotnik.Intersects(element2.pravok_elementa))
						{
							return poljeZasedeno(pozicija.Povecuj(0, 1), zunanjiIgralecPravokotnik, false, smer_risanja);



						}
						else
						{
							return true;
						}
					}
					else
						return poljeZasedeno(pozicija.Povecuj(0, 1), zunanjiIgralecPravokotnik, false, smer_risanja);
				case Premikanje.Levo:
					element = Svet.dobiPolje(pozicija.Povecuj(-1, 1).Pozicija);
					element2 = Svet.dobiPolje(pozicija.Povecuj(-1, -1).Pozicija);
					if (element is Stena && element2 is Stena)
					{
						if (!zunanjiIgralecPravokotnik.Intersects(element.pravok_elementa) && !zunanjiIgralecPravokotnik.Intersects(element2.pravok_elementa))
						{
							return poljeZasedeno(pozicija.Povecuj(-1, 0), zunanjiIgralecPravokotnik, false, smer_risanja);
						}
						else
						{
							return true;
						}
					}

					else
						return poljeZasedeno(pozicija.Povecuj(-1, 0), zunanjiIgralecPravokotnik, false, smer_risanja);
				case Premikanje.Desno:
					element = Svet.dobiPolje(pozicija.Povecuj(1, 1).Pozicija);
					element2 = Svet.dobiPolje(pozicija.Povecuj(1, -1).Pozicija);
					if (element is Stena && element2 is Stena)
					{
						if (!zunanjiIgralecPravokotnik.Intersects(element.pravok_elementa) && !zunanjiIgralecPravokotnik.Intersects(element2.pravok_elementa))
						{
							return poljeZasedeno(pozicija.Povecuj(1, 0), zunanjiIgralecPravokotnik, false, smer_risanja);
						}
						else
						{
							return true;
						}
					}
					
					else
						return poljeZasedeno(pozicija.Povecuj(1, 0), zunanjiIgralecPravokotnik, false, smer_risanja);
				// Standing still, placing a bomb or exploding never collides here.
				default:
					return false;
			}
		}

		/// <summary>
		/// Returns true only when a sprite that is neither a bomb nor a pickup overlaps the given
		/// box; an empty tile, a pickup, and a bomb met while moving never block.
		/// </summary>
		private bool poljeZasedeno(poljeIgrisca pozicija, Rectangle pravokIgralca, bool lahko_uporabi_PowerUp, Premikanje smer)
		{
			Sprite element = Svet.dobiPolje(pozicija.Pozicija);
			if (element == null)
			{
				// Only the own-tile check, made with Miruje, clears the on-bomb flag, because only
				// that call looks at where the player stands.
				if (smer == Premikanje.Miruje) je_na_bombi = false; 
				return false;
			}
			Bomba bomba = element as Bomba;
			// While the flag is set, a bomb tile is treated as free.
			if (bomba != null && je_na_bombi) return false;
			if (bomba == null && smer == Premikanje.Miruje) je_na_bombi = false;
			// A bomb ahead is kicked in the moving direction if kicking is allowed, and the tile
			// is reported as free either way.
			if(smer != Premikanje.Miruje && bomba != null)
			{
				preveriBrcanje(bomba, smer);
				return false;
			}
			PowerUp darilo = element as PowerUp;
			if (darilo != null)
			{
				// Tiles ahead are checked with pickups disabled, so a power-up is collected only
				// when the own-tile check finds it.
				if(lahko_uporabi_PowerUp) uporabiPowerUp(darilo);
				return false;
			}
			// Walls, obstacles, and a bomb checked while standing without the flag block only when
			// their rectangle actually overlaps the box.
			return pravokIgralca.Intersects(element.pravok_elementa);

        }

        public void povecajhitrost_igralca()
		{
			// The clamp also keeps speed from ever dropping below the default of 6.
			hitrost_igralca = MathHelper.Clamp(hitrost_igralca + povecaj_hitrost_igralca, privzeta_hitrost_igralca, najvecja_hitrost_igralca);
		}

		private void uporabiPowerUp(Sprite element)
		{
			// Each known pickup is applied and its tile removed, even when a limit stops the
			// bonus: a bomb pickup at the maximum bomb count just vanishes. An unknown type
			// returns early and stays on the board.
			switch(element.tip_sprita)
			{
				case TipSprita.darilo_bomba:
					if(najvec_bomb < Bomba.najvec_bomb)
					{
						najvec_bomb += 1;
						// Messages pile up in the world's info string, one line per pickup.
						Igra1.svet.info += ("\n" + this.Ime + " has more bombs");
					}
					break;
				case TipSprita.darilo_ogenj:
					if(moc_bombe < Bomba.najvecja_moc_bombe)
					{
						moc_bombe += 1;
						Igra1.svet.info += ("\n" + this.Ime + " has more powerful bomb");
					}
					break;
				case TipSprita.darilo_hitrost:
					povecajhitrost_igralca();
					Igra1.svet.info += ("\n" + this.Ime + " is faster");					
					break;
				case TipSprita.darilo_zivljenje:
					stevilo_zivljenj += 1;
					Igra1.svet.info += ("\n" + this.Ime + " has more life");
					break;
				case TipSprita.darilo_super_bomba:
					// The message appears only the first time; later pickups of this type change
					// nothing but are still removed.
					if(!ima_super_bombo) {
						Igra1.svet.info += ("\n" + this.Ime + " has super bomb ;)");
					}
					ima_super_bombo = true;
					break;
				case TipSprita.darilo_brcanje:
					if (!lahko_brca)
					{
						Igra1.svet.info += ("\n" + this.Ime + " can kiks ;)");
					}
					lahko_brca = true;
					break;
				default:
					return;
			}
			Svet.odstraniPolje(element.pozicija_polja); 
		}

		public void Narisi(SpriteBatch sprite_batch, GameTime casIgre)
		{
			// A dead player is always drawn with the explosion sheet and animation.
			if (igralec_mrtev)
			{
				smer_risanja = Premikanje.Eksplozija;

			}
			narisiAnimacijo(sprite_batch, Igra1.grafika_igralca[smer_risanja],
				animacijaIgralca[smer_risanja], casIgre);
			// The death timer advances inside narisiAnimacijo above, so respawn timing depends on
			// draw calls: after more than 1000 ms, the player respawns if any lives remain.
			if (igralec_mrtev && igralec_umrl_pretecen_cas > 1000)
			{
				if (stevilo_zivljenj > 0)
				{
					// Reinitialises the player stored at this index, resetting position and stats
					// but keeping lives.
					Svet.vsi_igralci[Index].inicializirajIgralca(Index); // ob smrti ponovno nastavi igralca
					info += ("\nNov" + this.Ime);
				}
				else
				{
					// Counted out once; later frames of the dead player leave the count alone.
					if (!izlocen) Svet.preostali_igralci--;
					izlocen = true;
					// Returning here skips the pathfinding grid refresh below for an eliminated
					// player.
					return;
				}
			}
			// Rebuilds every node of the pathfinding grid on each draw unless Igra1.streznik is
			// set. Tiles whose heuristic is 0 or at least 100 get Vozlisce(false, false) and all
			// others get Vozlisce(true, false), matching the under-100 threshold PremakniUI uses.
			for (byte i = 0; i < Svet.stolpci_igre; i++)
			{
				for (byte j = 0; j < Svet.vrstice_igre; j++)
				{

					if (!Igra1.streznik)
					{
						if (Igra1.svet.hevristikaDobi(i, j) >= 100 || Igra1.svet.hevristikaDobi(i, j) == 0)
							iskalnik.Vozlisca[i, j] = new Vozlisce(false, false);
						else
							iskalnik.Vozlisca[i, j] = new Vozlisce(true, false);

					}
				}
			}
		}

		/// <summary>
		/// Together with the name Vojak, this enables drawing a helmet and a gun over the player.
		/// </summary>
		public bool dj_mi_celado_pa_pistolo = false;
		private bool izlocen = false;
		private void narisiAnimacijo(SpriteBatch sprite_batch, Texture2D spriteSheet, animacijaIgralca animacija, GameTime casIgre)
		{
			// Both timers grow by the frame's elapsed time, seconds for the animation and
			// milliseconds for the death timer.
			animacija.preteceno += casIgre.ElapsedGameTime.TotalSeconds;
			igralec_umrl_pretecen_cas += casIgre.ElapsedGameTime.TotalMilliseconds;
			float hitrost = hitrost_animacije;
			if (smer_risanja == Premikanje.Eksplozija) hitrost = hitrost_eksplozije;
			// After 0.08 s of walking, the 0.07 s threshold is passed and the next frame is shown;
			// an explosion frame waits until more than 0.26 s has built up.
			if (animacija.preteceno > hitrost)
			{
				animacija.animirajDalje(Index);
			}
			// Shadow pass: the same frame drawn 15 pixels to the right, black at alpha 70, rotated
			// 0.2 radians and scaled to 0.9 at layer depth 0.5, before the player itself.
			sprite_batch.Draw(spriteSheet, new Vector2(narisiPravokotnikIgralca.X + 15, narisiPravokotnikIgralca.Y),
				new Rectangle((int)animacija.trenutna_slicica.X, (int)animacija.trenutna_slicica.Y, (int)animacija.velikost_okvirja.X,
				(int)animacija.velikost_okvirja.Y), new Color(0,0,0,70), 0.2f,new Vector2(0,0),0.9f,SpriteEffects.None, 0.5f);
			// The main pass stretches the frame into the 33 by 64 drawn rectangle, tinted with the
			// colour for this index.
			sprite_batch.Draw(spriteSheet, narisiPravokotnikIgralca,
				new Rectangle((int)animacija.trenutna_slicica.X, (int)animacija.trenutna_slicica.Y, (int)animacija.velikost_okvirja.X,
				(int)animacija.velikost_okvirja.Y), Svet.barve_igralcev[Index]);
			// Each read of narisiPravokotnikIgralca builds a new rectangle, so adjusting these
			// copies does not move the player.
			var puska = narisiPravokotnikIgralca;
			var kapa = narisiPravokotnikIgralca;
			kapa.Y -= 3;
			kapa.X += 5;
			// The helmet is 24 by 24 pixels, placed 5 right and 3 up from the sprite's corner; the
			// gun is 80 by 22, placed 25 pixels down.
			kapa.Height = kapa.Width = 24;
			puska.Y = puska.Y + 25;
			puska.Height = 22;
			puska.Width = 80;
			if(Ime == "Vojak" && dj_mi_celado_pa_pistolo)
			{
				// The gun is drawn unmirrored for every facing except left and the explosion;
				// facing left, it is shifted 45 pixels and mirrored below. The helmet is drawn in
				// every state.
				if (smer_risanja != Premikanje.Levo && smer_risanja != Premikanje.Eksplozija) { 
				sprite_batch.Draw(Igra1.puska,puska ,new Rectangle(0,0,150,40), Color.White);
				}
				//narisi kapo
				sprite_batch.Draw(Igra1.celada,kapa, new Rectangle(0,0,40,40), Color.White);
				if (smer_risanja == Premikanje.Levo)
				{
					puska.X -= 45;
					sprite_batch.Draw(Igra1.puska, puska, new Rectangle(0, 0, 150, 40), Color.White, 0f, new Vector2(0f, 0f), SpriteEffects.FlipHorizontally, 0);
				}
			}
		}
		/// <summary>
		/// Players are equal when their names match, and GetHashCode also uses the name, so hashing
		/// agrees with Equals and with Smrt's owner check.
		/// </summary>
		public bool Equals(Igralec other)
		{
			return Ime.Equals(other.Ime);
		}

		public override bool Equals(object obj)
		{
			// Null and objects that are not players compare unequal.
			Igralec odgovor = obj as Igralec;
			if (odgovor != null)
			{
				return Equals(odgovor);
			} else
			{
				return false;
			}
		}

		public override int GetHashCode()
		{
			return Ime.GetHashCode();
		}
		
		#endregion
	}
}

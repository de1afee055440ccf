/*
 * Drives one computer-controlled player as a small state machine. The constructor fixes the owner,
 * a first rival and the list of other players. nastaviMatriko must supply the board grid before
 * any retreat can be planned. Razmisljam is the per-step entry that picks a state and acts on it.
 * Attacking and searching both end in Isci, which runs an A* path to the chosen rival and moves
 * along it, while retreat builds a danger map of the board and asks a branch-and-bound search for
 * one escape step.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JalmeRel
{
    public class FSM
    {
        public enum Stanja { Napadaj, Umikanje, Iskanje, randomPremikanje, Oborozevanje };
        private Stanja trenutnoStanje;
        private Igralec lastnik;
        private Igralec najljubsiNasprotnik;
        private Sprite[,] igrisce;
        /// <summary>
        /// Players other than the owner, taken from indices 0 to stNasprotnikov; Napadaj draws
        /// candidates from it and Isci falls back to it when the rival is out of lives.
        /// </summary>
        private List<Igralec> iscem = new List<Igralec>();
        
        /// <summary>
        /// Public flag; Napadaj only changes rival while it is true, and Isci clears it after each
        /// path search it reaches.
        /// </summary>
        public bool spremenim = false;
        

        /// <summary>
        /// Igralci must hold at least stNasprotnikov + 1 players, since the loop reads every index
        /// up to that count.
        /// </summary>
        public FSM(Collection<Igralec> Igralci, int index)
        {
            trenutnoStanje = Stanja.Iskanje;
            lastnik = Igralci[index];
            najljubsiNasprotnik = Igralci[0];
            //zaenkrat še vsi igralci
            for (byte i = 0; i < Igra1.meni.stNasprotnikov + 1; i++)
            {
                if (i != index)
                    iscem.Add(Igralci[i]);
            }

        }
        /// <summary>
        /// Until this is called igrisce is null, so the retreat scan throws inside Umikanje's try
        /// and the owner does not move.
        /// </summary>
        public void nastaviMatriko(Sprite[,] igrisce)
        {
            this.igrisce = igrisce;
        }

        /// <summary>
        /// The checks run in order and later ones override earlier ones: when jeVarno is true,
        /// Napadaj survives only with napadalno on and stNasprotnikov not 1, otherwise Iskanje is
        /// set; when jeVarno is false, Umikanje wins. States with no case in the switch do nothing.
        /// </summary>
        public void Razmisljam()
        {
            if(jeVarno() && Igra1.meni.napadalno ||
                (jeVarno() && iscem[0].igralec_mrtev &&
                iscem[0].stevilo_zivljenj < 1))
                  trenutnoStanje = Stanja.Napadaj;

            if (jeVarno() && !Igra1.meni.napadalno)
                trenutnoStanje = Stanja.Iskanje;

            if (jeVarno() && Igra1.meni.stNasprotnikov == 1)
                trenutnoStanje = Stanja.Iskanje;

            if (!jeVarno())
                trenutnoStanje = Stanja.Umikanje;

            switch (trenutnoStanje)
            {
                case Stanja.Napadaj: Napadaj();
                    break;
                case Stanja.Umikanje: Umikanje();
                    break;
                case Stanja.Iskanje: Isci(najljubsiNasprotnik);
                    break;
            }
        }
        /// <summary>
        /// A new Random picks one candidate per call. The rival switches only when that candidate
        /// is alive with lives left and spremenim is set; either way the current favourite is then
        /// chased.
        /// </summary>
        private void Napadaj()
        {
            Random r = new Random();
            int number = r.Next(0, iscem.Count);
            if (!iscem[number].igralec_mrtev && iscem[number].stevilo_zivljenj > 0 && spremenim)
            {
                najljubsiNasprotnik = iscem[number];
                Isci(najljubsiNasprotnik);
                spremenim = false;
            }
            else Isci(najljubsiNasprotnik);

        }

        private void Umikanje()
        {
            try
            {
                // Retreat planning runs only when the heuristic is above 99 at the owner's cell
                // and below 100 at the rival's cell.
                if (Igra1.svet.hevristikaDobi(lastnik.pozicija_polja.X, lastnik.pozicija_polja.Y) > 99)
                {

                    if (Igra1.svet.hevristikaDobi(najljubsiNasprotnik.pozicija_polja.X, najljubsiNasprotnik.pozicija_polja.Y) < 100)
                    {
                        // Danger map codes are 0 free, 1 Ovira, 2 Stena, 3 inside a bomb's reach,
                        // 4 Eksplozija and 5 the bomb itself. The != 3 checks keep a cell already
                        // marked by an earlier bomb from being reset when the scan reaches it.
                        int[,] polje = new int[Svet.stolpci_igre, Svet.vrstice_igre];

                        for (int j = 0; j < Svet.vrstice_igre; j++)
                        {
                            for (int i = 0; i < Svet.stolpci_igre; i++)
                            {
                                if (igrisce[i, j] is Ovira && polje[i, j] != 3) //ovira
                                {
                                    polje[i, j] = 1;
                                    continue;
                                }
                                if (igrisce[i, j] is Stena && polje[i, j] != 3)
                                {
                                    polje[i, j] = 2;
                                    continue;
                                }

                                // Example: with moc_bombe 2 at i = 4 and stolpci_igre 15, x runs
                                // from 2 to 6; near the right edge the reach is capped at
                                // stolpci_igre - 2. Every non-blocking cell in range is marked,
                                // whatever lies between it and the bomb.
                                if (igrisce[i, j] is Bomba)
                                {
                                    int limit = i - igrisce[i, j].lastnik.moc_bombe;
                                    if (limit < 0) limit = 0;
                                    int rightLimit = i + igrisce[i, j].lastnik.moc_bombe;
                                    if ((i + igrisce[i, j].lastnik.moc_bombe) > Svet.stolpci_igre - 2)
                                        rightLimit = Svet.stolpci_igre - 2;

                                    for (int x = limit; x <= rightLimit; x++)
                                    {
                                        if (!(igrisce[x, j] is Ovira) && !(igrisce[x, j] is Stena) && !(igrisce[x, j] is Bomba))
                                        {
                                            polje[x, j] = 3;
                                        }
                                    }

                                    //SPODNJI DEL PREVERJAM
                                    int limitDol = j - igrisce[i, j].lastnik.moc_bombe;
                                    if (limitDol < 0) limitDol = 0;
                                    //zgornja meja - obratno kot leva

                                    int limitDolZgoraj = j + igrisce[i, j].lastnik.moc_bombe;
                                    if ((j + igrisce[i, j].lastnik.moc_bombe) > Svet.vrstice_igre - 2)
                                        limitDolZgoraj = Svet.vrstice_igre - 2;

                                    // The same reach is applied along the column, clamped to 0 and
                                    // capped at vrstice_igre - 2.
                                    for (int y = limitDol; y <= limitDolZgoraj; y++)
                                    {
                                        if (!(igrisce[i, y] is Ovira) && !(igrisce[i,y] is Stena) && !(igrisce[i, y] is Bomba))
                                        {
                                            polje[i, y] = 3;
                                        }
                                    }
                                    // The bomb cell gets 5, which the check below treats like 3 as
                                    // a cell to flee from.
                                    polje[i, j] = 5;

                                    continue;
                                }
                                if (igrisce[i, j] is Eksplozija && polje[i, j] != 3)
                                {
                                    polje[i, j] = 4; continue;
                                }
                                if (polje[i, j] != 3)
                                    polje[i, j] = 0;
                            }
                        }

                        // Only an owner standing on a 3 or 5 cell flees. RazvejiInOmeji receives
                        // the danger map and returns a single move, which is wrapped in a
                        // collection for Premakni.
                        if (polje[lastnik.pozicija_polja.X, lastnik.pozicija_polja.Y] == 3 || polje[lastnik.pozicija_polja.X, lastnik.pozicija_polja.Y] == 5)
                        {
                            RazvejiInOmeji rio = new RazvejiInOmeji((byte)lastnik.pozicija_polja.X, (byte)lastnik.pozicija_polja.Y);
                            rio.polje = polje; //nastaviti polje
                            Premikanje smer = rio.RAZVEJI_IN_OMEJI(new Vozlisce2((byte)lastnik.pozicija_polja.X, (byte)lastnik.pozicija_polja.Y));
                            Collection<Premikanje> smeri = new Collection<Premikanje>();
                            smeri.Add(smer);
                            lastnik.Premakni(smeri, Svet.vsi_igralci);
                        }
                    }

                }
            }
            catch
            { }
        }

        /// <summary>
        /// Returns false exactly when lastnik.pazi is set; both other branches return true, so the
        /// heuristic value does not change the result.
        /// </summary>
        public bool jeVarno()
        {
            if (Igra1.svet.hevristikaDobi(lastnik.pozicija_polja.X, lastnik.pozicija_polja.Y) > 99 && !lastnik.pazi)
            {
                return true;
            }
            else if (lastnik.pazi)
            {
                return false;
            }
            else return true;
        }
        public void Isci(Igralec nasprotnik)
        {
            // Errors anywhere in the search or the move are swallowed, leaving the owner in place
            // for this call.
            try
            {
                //da ne napadaš igralca, ki je mrtev
                if (Svet.preostali_igralci != 1)
                {
                    // A rival that is dead with no lives left is swapped for the last living rival
                    // in the list.
                    if (nasprotnik.igralec_mrtev && nasprotnik.stevilo_zivljenj == 0)
                        nasprotnik = iscem.FindLast(n => !(n.igralec_mrtev && n.stevilo_zivljenj == 0)) ?? nasprotnik;
                }

                // Coordinates are cast to byte for the A* search, and the resulting path is stored
                // on the owner as vozlisca_napadanja.
                lastnik.vozlisca_napadanja = lastnik.iskalnik.isciPotAStar((byte)lastnik.pozicija_polja.X, (byte)lastnik.pozicija_polja.Y, (byte)nasprotnik.pozicija_polja.X, (byte)nasprotnik.pozicija_polja.Y);
                spremenim = false;

                if (lastnik.stevilo_zivljenj > 0 && jeVarno())
                { 
                    
                    // PremakniUI receives the stored path, then Premakni is called with
                    // smeri_razmisljanja. An owner with no lives, or one that is not safe, keeps
                    // the path but does not move.
                    lastnik.PremakniUI(lastnik.vozlisca_napadanja);
                    lastnik.Premakni(lastnik.smeri_razmisljanja, Svet.vsi_igralci);

                }
            }
            catch { }
        }
    }
}

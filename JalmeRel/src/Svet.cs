using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JalmeRel
{
    // Karakteristike igre
    public class Svet
    {
        // konstante za izrisovanje igre, po katerih se poisce izris
        public const int najvec_igralcev = 5;
        public const int visina_polja = 40;
        public const int sirina_polja = 40;
        public const int visina = 768;
        public const int sirina = 1024;
        public const int XOdmikPravokotnikaIgralca = 16;
        public const int YOdmikPravokotnikaIgralca = 48;

        // objekti igralcev, ki so prisotni v igri
        // statično polje
        public static Collection<Igralec> vsi_igralci;

        // stevilo stolpcev in vrstic igre, dolocita se iz datoteke, dano je splosno, saj je igra izdelana tako, da lahko vsak zagon igre dobi vse drugacno igrisce
        public static int stolpci_igre;
        public static int vrstice_igre;

        // teksture, ki jih nalozi setSveta z funkcijo naloziSvet
        public static Texture2D ozadje, blokec, trava1, tekstura_bombe, tekstura_super_bombe, eksplozija, ovira, power_up;
        public SpriteFont font;
        
        // dolocita stevilo ploscic, ki pripadajo koordinatam igrisca
        public int st_polj_sirina;
        public int st_polj_visina;

        // dejanska, orisana, karta igre, ki jo predstavlja dvo-dimenzionalna tabela, vrednosti, ki so razvidne pod spodnjim izpisom predstavljajo to matriko: 
        //tabela, ki ponazarja postavitev sten in nivoj terrena, v prvi vrstici je stevilo stolpcev tabele, v drugi vrstici je stevilo vrstic, v nadaljevanju so predstavljeni znaki, ki predstavljajo eno celico. 
        public static byte[,] matrika_igre;

        // dolocimo mrezo igrisca
        private static Sprite[,] igrisce;

        // hevristika polj igrisca
        public static byte[,] hevristika;
        // 0 so stene in ovire, 100 so bombe, 1 so prazna polja

        public string info;

        // poleg imamo dve listi, eno za brisanje elementov s statičnega igrišča in eno za dodajanje elementov, ki se (navadno) po določenem dogodku pojavijo
        // privzameta vrednost new collection, ki jo kot privzeto vrednost nastavimo v programu
        public static Collection<Sprite> dodani_objekti = new Collection<Sprite>();
        private static Collection<Sprite> odstranjeni_objekti = new Collection<Sprite>();

        // nekonstantna pozicija igralcev in njihova barva
        public static Collection<Vector2> pozicije_igralcev = new Collection<Vector2>();
        public static Collection<Color> barve_igralcev = new Collection<Color>();

        // ima pravzaprav le dva privzeta stanja, ki ga kličemo v igri (prvič) ali po trenutnem koncu (končna...)
        public static bool prvic = true;
        public static Igralec PoljeIgralec = new Igralec("lastnikslicic", -8, false);
        public static string odpri = "Matrika.txt";


        public static bool nalozeno = false;

        // stevilo igralcev, ki so se v igri
        public static int preostali_igralci { get; set; }

        // zgradimo svet: karto iz datoteke, stene, ovire in igralce v kotih
        public Svet()
        {
            matrika_igre = new byte[sirina / sirina_polja, visina / visina_polja];
            preberiMatriko();
            igrisce = new Sprite[stolpci_igre, vrstice_igre];
            hevristika = new byte[stolpci_igre, vrstice_igre];
            dodani_objekti.Clear();
            odstranjeni_objekti.Clear();

            Random rnd = new Random();
            for (int stolpec = 0; stolpec < stolpci_igre; stolpec++)
            {
                for (int vrstica = 0; vrstica < vrstice_igre; vrstica++)
                {
                    Point polje = new Point(stolpec, vrstica);
                    if (matrika_igre[stolpec, vrstica] == 1)
                    {
                        nastaviPolje(new Stena(polje, PoljeIgralec));
                        continue;
                    }
                    hevristika[stolpec, vrstica] = 1;
                    ustvariOviro(rnd, polje, PoljeIgralec);
                }
            }

            // igralci stojijo v sredini kotnih polj znotraj roba: levo zgoraj, desno spodaj, desno zgoraj, levo spodaj
            pozicije_igralcev.Clear();
            barve_igralcev.Clear();
            int levo = sirina_polja * 2 + sirina_polja / 2, desno = sirina_polja * (stolpci_igre - 1) + sirina_polja / 2;
            int zgoraj = visina_polja * 2 + visina_polja / 2, spodaj = visina_polja * (vrstice_igre - 1) + visina_polja / 2;
            pozicije_igralcev.Add(new Vector2(levo, zgoraj));
            pozicije_igralcev.Add(new Vector2(desno, spodaj));
            pozicije_igralcev.Add(new Vector2(desno, zgoraj));
            pozicije_igralcev.Add(new Vector2(levo, spodaj));
            barve_igralcev.Add(Color.White);
            barve_igralcev.Add(Color.Red);
            barve_igralcev.Add(Color.LightBlue);
            barve_igralcev.Add(Color.Yellow);

            vsi_igralci = vsiIgralci();
            for (int i = 0; i < vsi_igralci.Count; i++)
            {
                vsi_igralci[i].inicializirajIgralca(i);
                if (vsi_igralci[i].jePameten)
                {
                    vsi_igralci[i].upravlanjeZLogiko = new FSM(vsi_igralci, i);
                    vsi_igralci[i].upravlanjeZLogiko.nastaviMatriko(igrisce);
                }
            }
            preostali_igralci = vsi_igralci.Count;
            info = "";
        }

        // narisemo travo, vse objekte igrisca in igralce, ki so se v igri
        public void Draw(GameTime cas_igre, SpriteBatch sprite_batch)
        {
            for (int stolpec = 0; stolpec < stolpci_igre; stolpec++)
                for (int vrstica = 0; vrstica < vrstice_igre; vrstica++)
                    sprite_batch.Draw(trava1, pravokotnikIzPozicijePolja(new Point(stolpec, vrstica)), Color.White);

            for (int stolpec = 0; stolpec < stolpci_igre; stolpec++)
                for (int vrstica = 0; vrstica < vrstice_igre; vrstica++)
                    if (igrisce[stolpec, vrstica] != null)
                        igrisce[stolpec, vrstica].Narisi(sprite_batch, cas_igre);

            // igralec brez zivljenj, ki je ze odstet od preostalih, se ne rise vec
            foreach (Igralec igralec in vsi_igralci)
                if (!(igralec.igralec_mrtev && igralec.stevilo_zivljenj <= 0 && igralec.igralec_umrl_pretecen_cas > 1000))
                    igralec.Narisi(sprite_batch, cas_igre);
        }

        // zivi igralci za tipkovnico se premaknejo po pritisnjenih tipkah
        public void krmiliVhodneNaprave(Tipkovnica vhod)
        {
            foreach (Igralec igralec in vsi_igralci)
                if (!igralec.jePameten && !igralec.igralec_mrtev)
                    igralec.Premakni(igralec.PreveriPremikanje(vhod), vsi_igralci);
        }

        // posodobimo polja, racunalniski igralci razmislijo, nove objekte postavimo na igrisce; F2 zamenja karto
        public void Update(GameTime cas_igre, KeyboardState tipkovnica, KeyboardState prejsnja_tipkovnica)
        {
            posodobiPolja(cas_igre);

            // prazna polja, ki jih bo dosegla bomba ali jih zajema goreca eksplozija, dobijo hevristiko 100, ostala prazna 1;
            // racunalniski igralec na takem polju pazi in se umakne
            HashSet<Point> nevarna_polja = new HashSet<Point>();
            foreach (Sprite objekt in igrisce)
            {
                Eksplozija ogenj = objekt as Eksplozija ?? (objekt is Bomba ? new Eksplozija(objekt.pozicija_polja, vsi_igralci, objekt.lastnik, true) : null);
                if (ogenj != null)
                    foreach (poljeIgrisca polje in ogenj.Collisions)
                        nevarna_polja.Add(polje.Pozicija);
            }
            for (int stolpec = 0; stolpec < stolpci_igre; stolpec++)
                for (int vrstica = 0; vrstica < vrstice_igre; vrstica++)
                    if (igrisce[stolpec, vrstica] == null)
                        hevristikaSpremeni((byte)(nevarna_polja.Contains(new Point(stolpec, vrstica)) ? 100 : 1), stolpec, vrstica);
            foreach (Igralec igralec in vsi_igralci)
                if (igralec.jePameten)
                    igralec.pazi = nevarna_polja.Contains(igralec.pozicija_polja);

            foreach (Igralec igralec in vsi_igralci)
                if (igralec.jePameten && !igralec.igralec_mrtev)
                    igralec.upravlanjeZLogiko.Razmisljam();

            foreach (Sprite objekt in dodani_objekti)
                nastaviPolje(objekt);
            dodani_objekti.Clear();
            odstranjeni_objekti.Clear();

            if (tipkovnica.IsKeyDown(Keys.F2) && prejsnja_tipkovnica.IsKeyUp(Keys.F2))
                zamenjajSvet();
        }

        // zamenjamo karto igre z naslednjo po vrsti in koncamo trenutno igro
        public void zamenjajSvet()
        {
            // The file name is built from the counter before it advances, so the counter cycles 2
            // through 6 and then wraps back to 2.
            odpri = "Matrika" + Igra1.stevec_map.ToString() + ".txt";
            if (Igra1.stevec_map < 6)
                Igra1.stevec_map++;
            else
                Igra1.stevec_map = 2;

            // If the file is missing or malformed, preberiMatriko swallows the error and the
            // previous layout stays in matrika_igre, yet the game is still ended.
            preberiMatriko();
            Igra1.konec_igre = true;
        }

        // preberemo matriko igre iz datoteke, prvi vrstici vsebujeta stevilo stolpcev in vrstic
        public static void preberiMatriko()
        {
            try
            {
                using (StreamReader bralnik = File.OpenText(odpri))
                {
                    // The first two lines are the column and row counts; the remaining lines hold
                    // one digit per cell.
                    stolpci_igre = int.Parse(bralnik.ReadLine());
                    vrstice_igre = int.Parse(bralnik.ReadLine());

                    int vrstica = 0;
                    while (!bralnik.EndOfStream)
                    {
                        string vrsta = bralnik.ReadLine();
                        // Each character must be a single digit, and a line longer than the
                        // array's first dimension throws and is swallowed by the catch, leaving
                        // the matrix partly overwritten.
                        for (int stolpec = 0; stolpec < vrsta.Length; stolpec++)
                            matrika_igre[stolpec, vrstica] = (byte)int.Parse(vrsta.Substring(stolpec, 1));
                        vrstica++;
                    }
                }
            }
            catch
            {
                // neveljavna ali manjkajoca datoteka se preskoci
            }
        }

        // ustvarimo igralce glede na nastavitve menija, na strezniku jih ni
        private static Collection<Igralec> vsiIgralci()
        {
            // On the server no local players are created, so an empty collection is returned.
            if (Igra1.streznik)
                return new Collection<Igralec>();

            Collection<Igralec> igralci = new Collection<Igralec>();
            // The first two players always exist; only the second can be computer controlled, and
            // a third and fourth are added by opponent count.
            igralci.Add(new Igralec("Ana", 0, false));
            igralci.Add(new Igralec("Bor", 1, Igra1.meni.igralec2_UI));

            if (Igra1.meni.stNasprotnikov > 1)
                igralci.Add(new Igralec("Cvetka", 2, Igra1.meni.igralec3_UI));

            if (Igra1.meni.stNasprotnikov > 2)
                igralci.Add(new Igralec("Dusan", 3, Igra1.meni.igralec4_UI));

            return igralci;
        }

        // nalozimo teksture in pisavo sveta
        public void naloziSvet(Texture2D ozad, Texture2D bomba, Texture2D blok, Texture2D trava, Texture2D eks, Texture2D ovr, Texture2D pup, SpriteFont fnt, Texture2D bmb2)
        {
            ozadje = ozad;
            tekstura_bombe = bomba;
            blokec = blok;
            trava1 = trava;
            font = fnt;
            eksplozija = eks;
            ovira = ovr;
            power_up = pup;
            tekstura_super_bombe = bmb2;
        }

        // posodobimo vse objekte na igriscu
        public void posodobiPolja(GameTime cas_igre)
        {
            for (int stolpec = 0; stolpec < stolpci_igre; stolpec++)
            {
                for (int vrstica = 0; vrstica < vrstice_igre; vrstica++)
                {
                    Sprite objekt = igrisce[stolpec, vrstica];
                    if (objekt != null)
                        objekt.Posodobi(cas_igre, this);
                }
            }
        }

        public void hevristikaSpremeni(byte vrednost, int stolpec, int vrstica)
        {
            hevristika[stolpec, vrstica] = vrednost;
        }

        public int hevristikaDobi(int stolpec, int vrstica)
        {
            return hevristika[stolpec, vrstica];
        }

        public static void nastaviPolje(Sprite element)
        {
            // The Y coordinate of pozicija_polja selects the row, matching the [column, row]
            // layout of igrisce and hevristika.
            igrisce[element.pozicija_polja.X, element.pozicija_polja.Y] = element;

            // napolnimo te dejansko ustvarjene objekte v digitalno matriko hevristike, 
            if (element is Ovira)
                hevristika[element.pozicija_polja.X, element.pozicija_polja.Y] = 0;
            if (element is Stena)
                hevristika[element.pozicija_polja.X, element.pozicija_polja.Y] = 0;
            if (element is Bomba)
                hevristika[element.pozicija_polja.X, element.pozicija_polja.Y] = 100;
            if (element == null)
                hevristika[element.pozicija_polja.X, element.pozicija_polja.Y] = 1;

        }

        // ustvarimo pravokotnik iz pozicije, ki jo dobimo iz posameznega polja
        public static Rectangle pravokotnikIzPozicijePolja(Point pozicija_polja)
        {
            // The cell origin is offset by one cell, so cell (0,0) is drawn at pixel (40,40) and
            // cell (2,1) at (120,80).
            int x = pozicija_polja.X * Svet.sirina_polja + Svet.sirina_polja; //zmnožimo širino polja, ki je v tem primeru 40
            int y = pozicija_polja.Y * Svet.visina_polja + Svet.visina_polja;//podobno kot zgornji primer

            return new Rectangle(x, y, Svet.sirina_polja, Svet.visina_polja);
        }


        // odstranimo polje
        public static void odstraniPolje(Point pozicija_polja)
        {
            if (igrisce[pozicija_polja.X, pozicija_polja.Y] != null)
                odstranjeni_objekti.Add(igrisce[pozicija_polja.X, pozicija_polja.Y]);

            igrisce[pozicija_polja.X, pozicija_polja.Y] = null;
            // An emptied cell is reset to heuristic 1, and the removed sprite is queued in
            // odstranjeni_objekti rather than dropped immediately.
            hevristika[pozicija_polja.X, pozicija_polja.Y] = 1;

        }

        // dobimo konkretno polje
        public static Sprite dobiPolje(Point pozicija_polja)
        {
            return igrisce[pozicija_polja.X, pozicija_polja.Y];
        }

        // metoda, ki premakne objekt na nasprotno polje in odstrani vse kar je bilo na prejšnjem polju
        public static void Premakni(Point od, Point doo)
        {
            Sprite objekt = dobiPolje(od);
            if (objekt == null)
                return;

            // Placement happens before removal; if od equals doo the sprite is placed and then
            // immediately cleared.
            objekt.pozicija_polja = doo;
            nastaviPolje(objekt);
            odstraniPolje(od);


        }


        class PremakniObjekt
        {
            //konstruktor, kot argumenta vzame pozicijo od in do
            public PremakniObjekt(Point od, Point _do)
            {
                Od = od;
                Do = _do;
            }


            // Get lastnosti, specificnih pointov, od kje se premikamo in kam se premikamo
            public Point Od { get; private set; }
            public Point Do { get; private set; }
        }


        // za igralca vrněmo konstantno okvirje pozicije
        public static Point PozicijaPoljaIgralcaIzPozicije(Vector2 pozic)
        {
            // Inverse of pravokotnikIzPozicijePolja: pixel 85 gives 85/40 = 2, minus 1 = cell 1;
            // pixels below 40 give -1 after the integer cast truncates toward zero.
            int x = (int)(pozic.X / Svet.sirina_polja) - 1;
            int y = (int)(pozic.Y / Svet.visina_polja) - 1;

            return new Point(x, y);
        }

        // funkcija za ustvarjanje objektov v igri, podatke povzema iz matrike
        private static void ustvariOviro(Random rnd, Point pozicija_polja, Igralec lastnik)
        {
            // vse manjse rabe se umestijo v pogoj, ki ob svoji resnicnosti ne dovoli ustvarjanja ovir tam (to so pozicije igralcev)
            if ((pozicija_polja.X < 3 && pozicija_polja.Y < 3) ||
                (pozicija_polja.X > stolpci_igre - 4 && pozicija_polja.Y > vrstice_igre - 4) ||
                (pozicija_polja.X < 3 && pozicija_polja.Y > vrstice_igre - 4) ||
                (pozicija_polja.X > stolpci_igre - 4 && pozicija_polja.Y < 3))
                return;

            int tip = rnd.Next(0, 6); //določimo tip ovire naključno z tem ukazom
            // Values 1..99999 are drawn, so values below 43000 (42999 of 99999) give an obstacle
            // on roughly 43% of eligible cells.
            int nakljucno_stevilo = rnd.Next(1, 100000); // nakljucna stevilka odloci, ali ovira nastane

            //če je številka 43.000 ali večja, potlej ne ustvarimo ovire
            if (!(nakljucno_stevilo < 43000))
                return;

            // v nasprotnem primeru pa ustvarimo oviro, torej na priblizno 43% polj, ki niso pri igralcih
            nastaviPolje(new Ovira(pozicija_polja, lastnik, tip));


        }

    }
}

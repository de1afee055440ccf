using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace JalmeRel
{
    // razred predstavlja polje igrisca in omejuje njegovo pozicijo na sirino in visino igrisca
    public class poljeIgrisca
    {
        private bool jeIgralec;
        private Rectangle pozicija;

        // konstruktor, nastavimo lokacijo polja igrisca in po potrebi izracunamo pravokotnik ploscice
        public poljeIgrisca(Point pozicija_polja, bool prerac_pravok)
        {
            Pozicija = pozicija_polja;
            jeIgralec = prerac_pravok;
            // Only non-player cells get a precomputed rectangle, using the same one-cell offset as
            // Svet.pravokotnikIzPozicijePolja; for players it stays empty.
            if (prerac_pravok == false)
                pozicija = new Rectangle(Svet.sirina_polja + Pozicija.X * Svet.sirina_polja, Svet.visina_polja + Pozicija.Y * Svet.visina_polja, Svet.sirina_polja, Svet.visina_polja);

        }

        // ustvarimo get-er lastnost za lokacijo polja
        public Point Pozicija { get; private set; }

        // ustvarimo get-er lastnost za prerac_pravok ploscico
        public Rectangle pravokotnik_ploscice
        {
            get
            {
                return pozicija;
            }
        }


        // najprej povečamo lokacijo polja v osi X vrednost
        public poljeIgrisca PovecujX(int delta)
        {
            return Povecuj(delta, 0);
        }

        // povečamo lokacijo polja v osi Y vrednost
        public poljeIgrisca PovecujY(int delta)
        {
            return Povecuj(0, delta);
        }

        // premaknemo polje za dani vrednosti, omejeno na meje igrisca
        public poljeIgrisca Povecuj(int deltaX, int deltaY)
        {
            // deklarirali smo spremenljivki za koncen izračun lokacije smeri
            int lokacija_x, lokacija_y;

            // klical smo get-er lastnost povecujocih vrednosti in določili lokacijo polja v spremenljivko, za preverjanje iteracij znotraj pozicij//
            Point poz = Pozicija;
            lokacija_x = poz.X + deltaX;
            // The result is clamped to the field, so a move past the edge stays on the last column
            // or row rather than failing.
            lokacija_x = MathHelper.Clamp(lokacija_x, 0, Svet.stolpci_igre - 1);
            lokacija_y = Pozicija.Y + deltaY;
            lokacija_y = MathHelper.Clamp(lokacija_y, 0, Svet.vrstice_igre - 1);

            // The player flag is carried over, so the new field also skips the rectangle when the
            // original did.
            return new poljeIgrisca(new Point(lokacija_x, lokacija_y), jeIgralec);
        }

        // skontruiramo metode za posamezno smer
        public static Point Povecuj(Point tocka, Premikanje smer)
        {
            int lokacija_x, lokacija_y;
            switch (smer)
            {
                //iteracija znotraj premikanja levo
                case Premikanje.Levo:
                    lokacija_x = tocka.X - 1;
                    // Unlike the clamping overload, a step off the field returns the original
                    // point unchanged.
                    return (lokacija_x >= 0) ? new Point(lokacija_x, tocka.Y) : tocka;
                    
                // iteracija znotraj premikanja desno
                case Premikanje.Desno:
                    lokacija_x = tocka.X + 1;
                    return (lokacija_x <= Svet.stolpci_igre - 1) ? new Point(lokacija_x, tocka.Y) : tocka;
                    
                // iteracija znotraj premikanja gor
                case Premikanje.Gor:
                    lokacija_y = tocka.Y - 1;
                    return (lokacija_y >= 0) ? new Point(tocka.X, lokacija_y) : tocka;
                    
                // iteracija znotraj premikanja dol
                case Premikanje.Dol:
                    lokacija_y = tocka.Y + 1;
                    return (lokacija_y <= Svet.vrstice_igre - 1) ? new Point(tocka.X, lokacija_y) : tocka;
                    
                // Directions other than the four moves, such as Miruje or postaviBombo, leave the
                // point where it is.
                default:
                    return tocka;
                    
            }
        }

        // polji sta enaki, ce imata enako pozicijo
        public override bool Equals(object obj)
        {
            poljeIgrisca objekt = (obj as poljeIgrisca);
            // Equality uses only the position; the player flag is ignored, and GetHashCode matches
            // it.
            return objekt != null && objekt.Pozicija.Equals(Pozicija);
        }

        public override int GetHashCode()
        {
            return Pozicija.GetHashCode();
        }
    }

    // vozlisce mreze za iskanje poti
    public class Vozlisce
    {
        public Point Oce;
        public bool nezasedeno;
        public bool lahkoSekaKote;
        public int CenaG;
        public int CenaH;

        public Vozlisce() : this(true, true) { }
        public Vozlisce(bool lahko, bool seka)
        {
            nezasedeno = lahko;
            lahkoSekaKote = seka;
            // A parent of (-1,-1) marks the path start, where ustvariSeznamPoti stops walking
            // back.
            Oce = new Point(-1, -1);
            CenaG = 0;
            CenaH = 0;
        }

        // skupna cena vozlisca
        public int Cena { get { return CenaG + CenaH; } }

    }

    public class poisciPot
    {
        // seznama odprtih in zaprtih tock
        List<Point> seznamOdprtih;
        List<Point> seznamZaprtih;

        // sosednje smeri
        readonly Point[] sosedi = { new Point(0, 1), new Point(1, 0), new Point(0, -1), new Point(-1, 0) };
        
        // konstruktor za metodo z imenom isce
        public poisciPot(Vozlisce[,] vozlisca)
        {
            Vozlisca = vozlisca;

            // določitev dolžine tabel
            seznamOdprtih = new List<Point>(vozlisca.Length);
            seznamZaprtih = new List<Point>(vozlisca.Length);
        }

        // get&set ta metoda
        public Vozlisce[,] Vozlisca { get; set; }

        // ključna metoda: isce pot znotraj A* logike --->
        public List<Vozlisce> isciPotAStar(byte zX, byte zY, byte kX, byte kY)
        {
            
            // Clearing both lists and the start's parent and cost lets one instance be reused for
            // several searches; every other node gets its parent and costs anew when it is opened.
            seznamOdprtih.Clear();
            seznamZaprtih.Clear();
            Vozlisca[zX, zY].Oce = new Point(-1, -1);
            Vozlisca[zX, zY].CenaG = 0;

            List<Point> soseda;

            // trenutna tocka
            Point zadnjo = new Point(zX, zY);
            // Vrinimo prvo tocko predstavljenih multi dimenzionalnih polj
            seznamOdprtih.Add(zadnjo);

            // iscemo, dokler so odprte tocke in cilj se ni zaprt
            while (seznamOdprtih.Count > 0 && !seznamZaprtih.Contains(new Point(kX, kY)))
            {
                // izberemo odprto tocko z najnizjo ceno
                zadnjo = seznamOdprtih[0];
                // Using >= means that among equal-cost nodes the last one in the open list wins.
                for (byte i = 1; i < seznamOdprtih.Count; ++i)
                {
                    if (Vozlisca[zadnjo.X, zadnjo.Y].Cena >= Vozlisca[seznamOdprtih[i].X, seznamOdprtih[i].Y].Cena)
                        zadnjo = seznamOdprtih[i];
                }
                seznamOdprtih.Remove(zadnjo);
                seznamZaprtih.Add(zadnjo);

                // preverimo sosede stvari, za katerimi potrebujemo vrednost seznama prvih tock
                soseda = upravljajSSosedi(zadnjo.X, zadnjo.Y, kX, kY);

                for (byte i = 0; i < soseda.Count; ++i)
                {
                    // diagonalni korak je drazji
                    byte novi_stroski_pot = 8;
                    if (zadnjo.X != soseda[i].X && zadnjo.Y != soseda[i].Y)
                        novi_stroski_pot = 14;
                    if (Vozlisca[soseda[i].X, soseda[i].Y].CenaG > Vozlisca[zadnjo.X, zadnjo.Y].CenaG + novi_stroski_pot)
                    {
                        Vozlisca[soseda[i].X, soseda[i].Y].Oce = zadnjo;
                        nastaviCeno((byte)zadnjo.X, (byte)zadnjo.Y, (byte)soseda[i].X, (byte)soseda[i].Y, kX, kY);
                    }

                }
            }

            // ce je cilj dosezen, vrnemo pot
            if (seznamZaprtih.Contains(new Point(kX, kY)))
                return ustvariSeznamPoti(Vozlisca[zadnjo.X, zadnjo.Y]);

            // An empty list means no path; the start itself is never included in a found path.
            return new List<Vozlisce>(0);
        }

        // prejšne vrednosti vozlišča vrne seznam dejanskih "točk" poti, ki gredo v nadaljne metode
        List<Vozlisce> ustvariSeznamPoti(Vozlisce zadnje_vozlisce)
        {
            // The capacity is only a hint; the goal node's H is 0, so this is normally 0.
            List<Vozlisce> seznamTock = new List<Vozlisce>(zadnje_vozlisce.CenaH / 10);

            // sledimo starsem vozlisc do zacetka
            while (zadnje_vozlisce.Oce.X != -1)
            {
                seznamTock.Add(zadnje_vozlisce);
                zadnje_vozlisce = Vozlisca[zadnje_vozlisce.Oce.X, zadnje_vozlisce.Oce.Y];
            }


            // pot obrnemo, da gre od zacetka do cilja
            seznamTock.Reverse();

            return seznamTock;
        }

        // ustvarimo metodo upravljaj S sosedi, ki upravlja s posameznimi tokami, oz. kvadraticami mreže igre
        private List<Point> upravljajSSosedi(int cX, int cY, int kX, int kY)
        {
            List<Point> najdene_tocke = new List<Point>(4);
            
            foreach (Point s in sosedi)
            {
                Point sosed = new Point(cX + s.X, cY + s.Y);
                    
                // Cells outside the grid or marked occupied are never expanded.
                if (sosed.X < 0 || sosed.X > Vozlisca.GetUpperBound(0) || sosed.Y < 0 || sosed.Y > Vozlisca.GetUpperBound(1) || !Vozlisca[sosed.X, sosed.Y].nezasedeno)
                    continue;

                // zaprte tocke preskocimo
                if (seznamZaprtih.Contains(sosed))
                    continue;

                // tocke, ki so ze odprte, vrnemo za preverjanje cene
                if (seznamOdprtih.Contains(sosed))
                {
                    // dodaj
                    najdene_tocke.Add(sosed);
                }
                else
                {
                    Vozlisca[sosed.X, sosed.Y].Oce = new Point(cX, cY);
                    nastaviCeno((byte)cX, (byte)cY, (byte)sosed.X, (byte)sosed.Y, (byte)kX, (byte)kY);

                    // nastaviCeno may clear the parent for a blocked diagonal corner; such a node
                    // is not opened.
                    if (Vozlisca[sosed.X, sosed.Y].Oce != new Point(-1, -1))
                    {
                        //dodaj
                        seznamOdprtih.Add(sosed);
                    }
                }
            }

            return najdene_tocke;
        }

        // nastavimo ceno od zacetka (G) in oceno do cilja (H)
        private void nastaviCeno(byte zX, byte zY, byte cX, byte cY, byte kX, byte kY)
        {
            byte strošek = 8;

            // diagonalni korak, ki ga ni mogoce narediti cez kot, vozlisce izgubi starsa
            if (zX != cX && zY != cY)
            {
                strošek = 14;
                if (!Vozlisca[zX, cY].lahkoSekaKote || !Vozlisca[cX, zY].lahkoSekaKote)
                {
                    strošek = 100;
                    Vozlisca[cX, cY].Oce = new Point(-1, -1);
                }
            }

            // Straight steps cost 8 and diagonals 14, e.g. three straight steps from the start
            // give G = 24.
            Vozlisca[cX, cY].CenaG = strošek + Vozlisca[zX, zY].CenaG;

            // manhattanska razdalja do cilja, pomnozena z 10
            Vozlisca[cX, cY].CenaH = (Math.Abs(cX - kX) + Math.Abs(cY - kY)) * 10;
        }

    }

}

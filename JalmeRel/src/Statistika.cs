using System;
using System.IO;

namespace JalmeRel
{
    /// <summary>
    /// Wins and losses are kept as two lines, wins first, in statistika.txt in the working
    /// directory.
    /// </summary>
    class Statistika
    {
        public int st_zmag = 0, st_porazov = 0;

        /// <summary>
        /// Inicializcija objekta Statistika z načinom odpiranja datoteke za branje
        /// </summary>
        public Statistika()
        {
            // FileMode.Open throws if the file is missing; a non-number line throws on conversion,
            // and values above 32767 overflow Int16.
            var datoteka = new FileStream("statistika.txt", FileMode.Open, FileAccess.Read);
            var branje = new StreamReader(datoteka);
            st_zmag = Convert.ToInt16(branje.ReadLine());
            st_porazov = Convert.ToInt16(branje.ReadLine());
            branje.Close();
            datoteka.Close();            
        }

        /// <summary>
        /// Metoda ki prišteje zmago in jo zapiše v datoteko
        /// </summary>
        public void pristejZmago()
        {
            st_zmag++;
            // Open with Write overwrites from the start without truncating, so a shorter number
            // can leave old trailing characters.
            var datoteka = new FileStream("statistika.txt", FileMode.Open, FileAccess.Write);
            var pisanje = new StreamWriter(datoteka);
            pisanje.WriteLine(st_zmag.ToString());
            pisanje.WriteLine(st_porazov.ToString());
            pisanje.Close();
            datoteka.Close();
        }
        /// <summary>
        /// Metoda ki prišteje poraz in ga zapiše v datoteko
        /// </summary>
        public void pristejPoraz()
        {
            st_porazov++;
            var datoteka = new FileStream("statistika.txt", FileMode.Open, FileAccess.Write);
            var pisanje = new StreamWriter(datoteka);
            pisanje.WriteLine(st_zmag.ToString());
            pisanje.WriteLine(st_porazov.ToString());
            pisanje.Close();
            datoteka.Close();
        }

        /// <summary>
        /// Metoda to ponastavi ponastavi statistike
        /// </summary>
        public void ponastaviStatistiko()
        {
            st_zmag = 0; st_porazov = 0;
            var datoteka = new FileStream("statistika.txt", FileMode.Open, FileAccess.Write);
            var pisanje = new StreamWriter(datoteka);
            pisanje.WriteLine(st_zmag.ToString());
            pisanje.WriteLine(st_porazov.ToString());
            pisanje.Close();
            datoteka.Close();
        }

        /// <summary>
        /// Metoda vrne stevilo odigranih iger
        /// </summary>
        /// <returns>vrasa vsoto zmag in porazov</returns>
        public int steviloOdigranihIger()
        {
            return this.st_zmag + this.st_porazov;
        }
    }
}

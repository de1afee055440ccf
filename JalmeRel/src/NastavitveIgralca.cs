/*
 * Holds one player's five key bindings: up, down, left, right and bomb. The parameterless
 * constructor gives the arrows with Space, and the other takes any five keys; the bindings cannot
 * change after construction.
 */
using Microsoft.Xna.Framework.Input;

namespace JalmeRel
{
    public class NastavitveIgralca
    {
        /// <summary>
        /// The default set, used by Igralec for player index 0.
        /// </summary>
        public NastavitveIgralca()
        {
            Gor = Keys.Up;
            Dol = Keys.Down;
            Levo = Keys.Left;
            Desno = Keys.Right;
            Bomba = Keys.Space;
        }

        public NastavitveIgralca(Keys gor, Keys dol, Keys levo, Keys desno, Keys bomba)
        {
            Gor = gor;
            Dol = dol;
            Levo = levo;
            Desno = desno;
            Bomba = bomba;
        }

        public Keys Gor
        {
            get; private set;
        }

        public Keys Dol
        {
            get; private set;
        }

        public Keys Levo
        {
            get; private set;
        }
        public Keys Desno
        {
            get; private set;
        }

        public Keys Bomba
        {
            get; private set;
        }
    }
}

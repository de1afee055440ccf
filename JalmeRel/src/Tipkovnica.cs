using Microsoft.Xna.Framework.Input;

namespace JalmeRel
{
    public class Tipkovnica
    {
        /// <summary>
        /// Vsi tipi tipkovnic na katerih se bo igralo
        /// </summary>
        public KeyboardState[] trenutno_stanje_tipkovnice;
        public KeyboardState[] zadnje_stanje_tipkovnice;

        /// <summary>
        /// One state slot per possible player; Igralec indexes this array by its Index, so more
        /// than four players would overrun it.
        /// </summary>
        public const int najvec_znakov = 4;

        public Tipkovnica()
        {
            trenutno_stanje_tipkovnice = new KeyboardState[najvec_znakov];
            zadnje_stanje_tipkovnice = new KeyboardState[najvec_znakov];
        }
        /// <summary>
        /// Posodobi zadnje in trenutno stanje tipkovnice
        /// </summary>
        public void Posodobi()
        {
            // All slots hold the same Keyboard.GetState snapshot; the previous frame is saved
            // first so comparisons with zadnje_stanje stay one frame apart.
            for(int i = 0; i < najvec_znakov; i++)
            {
                zadnje_stanje_tipkovnice[i] = trenutno_stanje_tipkovnice[i];
                trenutno_stanje_tipkovnice[i] = Keyboard.GetState();
            }
        }
    }
}

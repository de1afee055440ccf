/*
 * Kinds of sprite the game handles: the darilo_ values take 0 to 5, the rest take 10 to 15.
 */
using Microsoft.Xna.Framework.Graphics;

namespace JalmeRel
{
    // tipi spritov, ki jih obravnava igra
    public enum TipSprita
    {
        darilo_bomba = 0,
        darilo_ogenj = 1,
        darilo_hitrost = 3,
        darilo_super_bomba = 4,
        darilo_brcanje = 5,
        /// <summary>
        /// Value 2 is declared out of numeric order.
        /// </summary>
        darilo_zivljenje = 2,
        Nic = 10,
        Stena = 11,
        Ovira = 12,
        bomba = 13,
        Eksplozija = 14,
        SuperBomba = 15

    
    }
}

/*
 * A pickup sprite on one tile whose kind is fixed at construction; tip_sprita reports that kind,
 * and Igralec.uporabiPowerUp switches on it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JalmeRel
{
    public class PowerUp : Sprite
    {
        private readonly TipSprita tip_darila;
        public PowerUp(Point pozicija_polja, TipSprita tip, Igralec lastnik) : base(pozicija_polja, lastnik,Animacija.PowerUpAnimacija(tip))
        {
            this.tip_darila = tip;
        }

        public override Texture2D sprite => Svet.power_up;

        public override TipSprita tip_sprita => tip_darila;
    }
}

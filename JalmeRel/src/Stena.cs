/*
 * A wall tile drawn with the block texture and a static animation; preveriTrke checks for its
 * Stena type when testing the corners diagonally ahead.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JalmeRel
{
    public class Stena : Sprite
    {
        public Stena(Point pozicija_polja, Igralec lastnik) : base(pozicija_polja, lastnik, Animacija.animiranSprite(0, 0, Vector2.Zero))
        {
        }

        public override Texture2D sprite
        {
            get { return Svet.blokec; }
        }

        public override TipSprita tip_sprita
        {
            get { return TipSprita.Stena; }
        }
    }
}

/*
 * SuperBomb is a Bomba with its own texture and sprite type and a six-frame animation on row 0 for
 * every owner. Fuse, kicking and detonation are inherited from Bomba unchanged.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.ObjectModel;

namespace JalmeRel
{
    public class SuperBomb:Bomba
    {
        public SuperBomb(Point poz, Igralec lastnik, Collection<Igralec> igralci)
            : base(poz, lastnik, igralci, Animacija.bombaAnimacija(6, 0))
        {

        }



        public override TipSprita tip_sprita
        {
            get { return TipSprita.SuperBomba; }
        }

        public override Texture2D sprite
        {
            get { return Svet.tekstura_super_bombe; }
        }
    }
}

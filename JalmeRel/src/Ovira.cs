/*
 * A board obstacle drawn with the obstacle texture. At construction it rolls once for a hidden
 * power-up, which it exposes through Nadgradi; the power-up shares the obstacle's tile and owner,
 * and null means nothing is hidden.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace JalmeRel
{
    /// <summary>
    /// Ovira, ki lahko skriva darilo.
    /// </summary>
    public class Ovira : Sprite
    {
        /// <summary>
        /// One generator shared by every obstacle.
        /// </summary>
        private static System.Random nakljucje = new Random();
        private readonly PowerUp powerUp;
        public PowerUp Nadgradi
        {
            get { return powerUp; }
        }
        public Ovira(Point pozicija_polja, Igralec lastnik,int tip_ovire) : base(pozicija_polja, lastnik,Animacija.animiranaOvira(0,0,Vector2.Zero,tip_ovire), 0.3f)
        {
            this.powerUp = ustvariPowerUp(pozicija_polja, lastnik);
        }

        public override Texture2D sprite => Svet.ovira;

        public override TipSprita tip_sprita => TipSprita.Ovira;

        private static PowerUp ustvariPowerUp(Point pozicija_polja, Igralec lastnik)
        {
            // rnd runs from 1 to 99999. The open ranges hold about 10000 values for bomb, 8000 for
            // fire, 9000 each for life and speed, 5000 for kick and 3000 for super bomb, so
            // roughly 44% of obstacles hide something; boundary values, gaps and anything from
            // 58000 up yield null.
            int rnd = nakljucje.Next(1, 100000);

            PowerUp upgrade = null;
            if(rnd > 20000&& rnd< 30000)
            {
                upgrade = new PowerUp(pozicija_polja,TipSprita.darilo_bomba,lastnik);
                
            }else if(rnd >10000 && rnd <18000)
            {
                upgrade = new PowerUp(pozicija_polja, TipSprita.darilo_ogenj, lastnik);
            }
            else if (rnd >30001 && rnd <39000)
            {
                upgrade = new PowerUp(pozicija_polja, TipSprita.darilo_zivljenje, lastnik);
            }
            else if (rnd >40000 && rnd < 49000)
            {
                upgrade = new PowerUp(pozicija_polja, TipSprita.darilo_hitrost,lastnik);
            }
            else if (rnd> 50000 && rnd < 55000)
            {
                upgrade = new PowerUp(pozicija_polja, TipSprita.darilo_brcanje, lastnik);
            }
            else if (rnd> 55001 && rnd < 58000)
            {
                upgrade = new PowerUp(pozicija_polja, TipSprita.darilo_super_bomba,lastnik);
            }
            return upgrade;
        }
    }

    
}

/*
 * Base class for objects placed on the board grid: each holds a grid cell, an owning player and an
 * animation strip. Setting the cell through pozicija_polja also recomputes the on-screen rectangle
 * using Svet.pravokotnikIzPozicijePolja. Narisi advances the animation by elapsed time and draws
 * either a fading, zooming sprite or, for bombs, a shadow plus a full-size sprite.
 * ustvariPoljeSveta maps a TipSprita to the matching subclass.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JalmeRel
{
    /// <summary>
    /// Razred ki hrani svoje lastnosti in metode
    /// </summary>
    public abstract class Sprite
    {
        /// <summary>
        /// Writing this field directly skips the rectangle update; pozicija_polja keeps
        /// pravok_elementa in step.
        /// </summary>
        public Point pozicija;
        public Igralec lastnik;
        public float hitrost_animacije = .5f;

        public animiranSprite slika_za_animacijo;

        /// <summary>
        /// Both constructors assign through the property, so pravok_elementa is set from
        /// construction on.
        /// </summary>
        protected Sprite(Point p, Igralec l, animiranSprite a)
        {
            lastnik = l;
            pozicija_polja = p;
            this.slika_za_animacijo = a;
        }

        protected Sprite(Point p, Igralec l, animiranSprite a, float h)
        {
            lastnik = l;
            pozicija_polja = p;
            slika_za_animacijo = a;
            hitrost_animacije = h;
        }

        public Point pozicija_polja
        {
            get { return pozicija; }
            set
            {
                pozicija = value;
                pravok_elementa = Svet.pravokotnikIzPozicijePolja(pozicija_polja);
            }
        }

        //PROSOJNOST
        float trenutna_prosojnost = 40;
        /// <summary>
        /// Fade-in alpha starts at 40 and rises 50 per second, reaching 255 after about 4.3 s.
        /// </summary>
        float hitrost_pojemanja = 50;

        /// <summary>
        /// Scale rises 0.9 per second from 0 and reaches 1 after about 1.1 s.
        /// </summary>
        float trenutna_velikost = 0;
        float hitrost_zoomiranja = 0.9f;

        public Color pojemanjeBarve(Color osnovna_barva, float prosojnost)
        {

            Color barva = new Color(osnovna_barva.R, osnovna_barva.G, osnovna_barva.B, (byte)prosojnost);
            return barva;
        }

        public Rectangle pravok_elementa;

        public virtual void Narisi(SpriteBatch sprite_batch, GameTime casIgre)
        {
            //SPRITE
            slika_za_animacijo.preteceno += casIgre.ElapsedGameTime.TotalSeconds;
            // preteceno collects elapsed seconds, and the next frame is taken once it passes
            // hitrost_animacije (0.5 s by default).
            if (slika_za_animacijo.preteceno > hitrost_animacije)
                slika_za_animacijo.animirajDalje();
            // The source rectangle is the current frame's offset and size inside the animation
            // sheet.
            Rectangle nova_slicica = new Rectangle
            ((int)slika_za_animacijo.trenutna_slicica.X, (int)slika_za_animacijo.trenutna_slicica.Y, (int)slika_za_animacijo.velikost_okvirja.X, (int)slika_za_animacijo.velikost_okvirja.Y);

            float f = (float)casIgre.ElapsedGameTime.TotalSeconds;
            if (trenutna_prosojnost < 255)
            {
                trenutna_prosojnost += f * hitrost_pojemanja;
            }
            else
            {
                trenutna_prosojnost = 255;
            }

            if (trenutna_velikost < 1)
            {
                trenutna_velikost += f * hitrost_zoomiranja;
            }
            else
            {
                trenutna_velikost = 1;
            }
            // trenutna_velikost is capped at 1, so this size test always passes and only Bomba
            // instances take the second branch: a black copy at alpha 70, scaled 0.8 and offset 4
            // px right and 3 px up as a shadow, then the full sprite in its cell.
            if (trenutna_velikost < 100 && (this is Bomba) == false)
            {
                // Drawn at the cell corner plus 40 with origin 40,40, so the zoom grows about that
                // point.
                sprite_batch.Draw(sprite, new Vector2(pravok_elementa.X + 40, pravok_elementa.Y + 40), nova_slicica, pojemanjeBarve(Color.White, trenutna_prosojnost), 0, new Vector2(40,40), trenutna_velikost, SpriteEffects.None, 0);
            }
            else
            {
                //ZAMIK BARVE
                sprite_batch.Draw(sprite, new Vector2(pravok_elementa.X + 4, pravok_elementa.Y - 3), nova_slicica, new Color(0,0,0,70), 0.01f, new Vector2(0, 0), 0.8f, SpriteEffects.None, .5f);

                //ZAMIK BARVE

                sprite_batch.Draw(sprite, pravok_elementa, nova_slicica, Color.White);
            }
            
        }

        /// <summary>
        /// Each subclass supplies its type and its texture, which Narisi draws.
        /// </summary>
        public abstract TipSprita tip_sprita { get; }
        public abstract Texture2D sprite { get; }

        /// <summary>
        /// Empty by default; subclasses override it for per-frame behaviour.
        /// </summary>
        public virtual void Posodobi(GameTime casIgre, Svet polje)
        {
        }


        /// <summary>
        /// All six power-up types share PowerUp, which is given the type; a type with no case
        /// returns null, so callers must check the result.
        /// </summary>
        public static Sprite ustvariPoljeSveta(TipSprita tip, Point poz, System.Collections.ObjectModel.Collection<Igralec> igralci, Igralec lastnik)
        {
            switch (tip)
            {

                case TipSprita.bomba:
                    return new Bomba(poz, lastnik, igralci);
                case TipSprita.SuperBomba:
                    return new SuperBomb(poz, lastnik, igralci);
                case TipSprita.Ovira:
                    return new Ovira(poz, lastnik, 0);
                case TipSprita.Eksplozija:
                    return new Eksplozija(poz, igralci, lastnik, false);
                case TipSprita.darilo_bomba:
                case TipSprita.darilo_ogenj:
                case TipSprita.darilo_zivljenje:
                case TipSprita.darilo_hitrost:
                case TipSprita.darilo_super_bomba:
                case TipSprita.darilo_brcanje:
                    return new PowerUp(poz, tip, lastnik);
                case TipSprita.Stena:
                    return new Stena(poz, lastnik);
                default:
                    return null;
            }
        }
    }
}

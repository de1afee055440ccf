/*
 * Runs the game loop, switching between a keyboard-driven menu and the live round according to the
 * shared static gameState. Update acts on Enter, Up and Down once per press, and Enter dispatches
 * on the odprt_meni string to the switch… handlers, which change Meni's pages and gameState. Draw
 * builds a new Svet on the first gameplay frame after konec_igre is set, then draws the board, the
 * info text and a per-player stats table. When at most one player is left, Update records a win or
 * loss, sets konec_igre and returns to the main menu, so the next round starts fresh.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace JalmeRel
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Igra1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Sets Svet.sirina x Svet.visina (1024x768) because Draw centres the zooming menu background
        /// on half of that size.
        /// </summary>
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        /// <summary>
        /// Saved at the end of every gameplay Update and passed to svet.Update on the next one as
        /// the previous frame's keys.
        /// </summary>
        public static KeyboardState prejsnje_stanje_tipkovnice;

        /// <summary>
        /// Refreshed once per gameplay frame while the pause is not open, then given to
        /// svet.krmiliVhodneNaprave when this instance is not a server.
        /// </summary>
        public static readonly Tipkovnica vhod = new Tipkovnica();

        /// <summary>
        /// Player textures keyed by movement state; filled once in LoadContent and read elsewhere
        /// through this static field.
        /// </summary>
        public static Dictionary<Premikanje, Texture2D> grafika_igralca = new Dictionary<Premikanje, Texture2D>();

        public static Svet svet;
        public static SpriteFont pisava_sporocila;

        /// <summary>
        /// Armed flags for the menu keys: each is true while its key is up, so a held key fires
        /// only one menu action.
        /// </summary>
        bool meni_gor = false;
        bool meni_dol = false;
        bool meni_enter = false;
        bool tipka_f1 = false;

        /// <summary>
        /// Menu background fade and zoom state; these fields are never reset, so the zoom-in plays
        /// only the first time the menu is drawn.
        /// </summary>
        float trenutna_prosojnost = 10;
        float hitrost_pojemanja = 10;
        float trenutna_velikost = 0.1f;

        float hitrost_zoomiranja = 0.99f;

        public bool neki = true;
        string odprt_meni;
        /// <summary>
        /// Set once the pause page has been built, so the page is built only once and gameplay
        /// Update and Draw stop while it is on screen.
        /// </summary>
        bool pavza_ze_odprta;

        public static int stevec_map = 2;
        /// <summary>
        /// While true, the next gameplay Draw creates and loads a new Svet; it is set at startup,
        /// at the end of a round and when the pause menu quits to the main menu.
        /// </summary>
        public static bool konec_igre = true;

        public enum GameState { Igra, Meni };
        public static Meni meni;
        Texture2D meni_ozadje;
        public static Texture2D puska;
        public static Texture2D celada;
        Rectangle meni_okvir;

        public static GameState gameState;
        public static bool streznik = false;
        public static bool klient = false;

        /// <summary>
        /// Starts in the menu state with the main menu page selected.
        /// </summary>
        public Igra1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            graphics.PreferredBackBufferWidth = Svet.sirina;
            graphics.PreferredBackBufferHeight = Svet.visina;
            IsFixedTimeStep = true;
            gameState = GameState.Meni;
            odprt_meni = "mainMenu";
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // base.Initialize calls LoadContent, which uses meni, so the menu must be created here
            // before that call.
            SpriteFont pisava = Content.Load<SpriteFont>("Pisave//crke");
	        pisava_sporocila =  Content.Load<SpriteFont>("Pisave//ElementiMenija");
            
            meni = new Meni(pisava, pisava);
            
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            // Makes the first gameplay Draw build the world.
            konec_igre = true;

            //INICIALIZACIJA GRAFIKE IGRALCA
            grafika_igralca.Add(Premikanje.Miruje, Content.Load<Texture2D>("Miruje")); //MIRUJE
            // Dictionary.Add throws on a repeated key, so this static dictionary can be filled
            // only once per process.
            grafika_igralca.Add(Premikanje.Gor, Content.Load<Texture2D>("Gor")); //GOR
            grafika_igralca.Add(Premikanje.Dol, Content.Load<Texture2D>("Dol")); //DOL
            grafika_igralca.Add(Premikanje.Levo, Content.Load<Texture2D>("Levo")); //LEVO
            grafika_igralca.Add(Premikanje.Desno, Content.Load<Texture2D>("Desno")); //DESNO
            grafika_igralca.Add(Premikanje.Eksplozija, Content.Load<Texture2D>("BomberUmre")); //EKSPLOZIJA

	        // Replaces the font loaded into pisava_sporocila in Initialize.
	        pisava_sporocila =  Content.Load<SpriteFont>("crkeSporocilo");
            puska = Content.Load<Texture2D>("Puska");
            celada = Content.Load<Texture2D>("Celada");

            meni_ozadje = Content.Load<Texture2D>("Ozadje_menija");
            // Full-viewport rectangle used once the zoom-in has finished.
            meni_okvir = new Rectangle(0, 0,(GraphicsDevice.Viewport.Width), (GraphicsDevice.Viewport.Height));
            
            meni.naloziTeksture(Content.Load<Texture2D>("Ozadje_dodatnega_okenca"));
            
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Read once per frame and used by every key test below.
            KeyboardState stateKey = Keyboard.GetState();

            if (stateKey.IsKeyDown(Keys.F1) && tipka_f1)
            {
                // Toggles once per press; tipka_f1 is set again only when F1 is released.
                graphics.ToggleFullScreen();
                tipka_f1 = false;
            }
            else if (stateKey.IsKeyUp(Keys.F1))
            {
                tipka_f1 = true;
            }


            // Escape during play sets odprt_meni to the pause page; the page is built here on the
            // following Update, and the flag stops it from being rebuilt.
            if (odprt_meni == "submenuPause" && !pavza_ze_odprta)
            {
                meni.podmeniPavza();
                vklopiPavzo();

            }

            if (gameState == GameState.Meni)
            {
                //PREMIKANJE PO UI KONTROLAH
                if (stateKey.IsKeyDown(Keys.Enter) && meni_enter)
                {

                    //switcher za razlicna podmenujske situacije
                    switch (odprt_meni)
                    {
                        case "mainMenu":
                            switchGlavniMeni();
                            break;
                        case "submenuMultiplayer":
                            switchPodmeniMultiplayer();
                            break;
                        case "submenuStatistics":
                            switchPodmeniStatistika();
                            break;
                        case "submenuSettings":
                            switchPodmeniNastavitve();
                            break;
                        case "submenuPause":
                            switchPodmeniPavza();
                            break;

                    }
                    // Disarmed until Enter is released, so holding Enter does not run handler
                    // after handler.
                    meni_enter = false;
                }
                else if (stateKey.IsKeyUp(Keys.Enter))
                {
                    meni_enter = true;
                }

                // Up and Down move the menu selection once per press, using the same arming scheme
                // as Enter.
                if (stateKey.IsKeyDown(Keys.Up) && meni_gor)
                {
                        meni.izberiPrejsnjega();
                        meni_gor = false;

                }
                else if (stateKey.IsKeyUp(Keys.Up))
                {
                    meni_gor = true;
                }

                if (stateKey.IsKeyDown(Keys.Down) && meni_dol)
                {
                        meni.izberiNaslednjega();
                        meni_dol = false;
                }
                else if (stateKey.IsKeyUp(Keys.Down))
                {
                    meni_dol = true;
                }

                meni.update(gameTime);

            }

            else if (gameState == GameState.Igra)
            {
                // Switches to the menu at once, but the rest of this frame still runs gameplay,
                // because the pause flag is only set on the next Update.
                if (stateKey.IsKeyDown(Keys.Escape))
                {
                    gameState = GameState.Meni;
                    odprt_meni = "submenuPause";
                }
                if (!pavza_ze_odprta)
                {
                    vhod.Posodobi();
                    // Local keyboard and gamepad control applies only to a non-server instance
                    // with a built world; the server branch does nothing.
                    if (!streznik && svet != null)
                        svet.krmiliVhodneNaprave(vhod);
                    else if (streznik && svet != null)
                    {
                    }

                    TimeSpan timeSpan = new TimeSpan(5000);
                    gameTime.TotalGameTime.Subtract(timeSpan);
                    stateKey = Keyboard.GetState();

                    // The world advances only while more than one player remains; otherwise the
                    // round ends below.
                    if (Svet.preostali_igralci > 1)
                    {
                        if (Svet.preostali_igralci > 1 || Svet.prvic == true)
                            svet.Update(gameTime, stateKey, prejsnje_stanje_tipkovnice);
                    }

                    else
                    {
                        if (svet != null)
                        {
                            // Scores only player 0: a win if alive with lives left, a loss if
                            // dead, and nothing if alive with zero lives.
                            Statistika stats = new Statistika();
                            if (Svet.vsi_igralci[0].igralec_mrtev == false && Svet.vsi_igralci[0].stevilo_zivljenj > 0)
                            {
                                stats.pristejZmago();
                            }
                            else if (Svet.vsi_igralci[0].igralec_mrtev == true)
                            {
                                stats.pristejPoraz();
                            }
                            Svet.prvic = true;
                        }
                        // Return to the main menu; konec_igre makes the next game start build a
                        // new Svet.
                        konec_igre = true;
                        gameState = GameState.Meni;
                        meni.glavniMeni();
                        meni.nastaviOdprtMeni("mainMenu");
                        odprt_meni = "mainMenu";
                    }
                    // Kept for the next frame so svet.Update can tell new presses from held keys.
                    prejsnje_stanje_tipkovnice = stateKey;
                    
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Keeps the colour's RGB and uses prosojnost as alpha; the cast truncates, so 128.7 gives
        /// alpha 128.
        /// </summary>
        public Color pojemanjeBarve (Color osnovna_barva, float prosojnost)
        {
          
            Color barva = new Color(osnovna_barva.R, osnovna_barva.G, osnovna_barva.B, (byte)prosojnost);
            return barva;
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {

            if (gameState == GameState.Meni)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                // Frame time in seconds drives both animations. Alpha rises 10 per second from 10,
                // taking 24.5 s to reach 255.
                float f = (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (trenutna_prosojnost < 255)
                {
                    trenutna_prosojnost += f * hitrost_pojemanja;
                }
                else
                {
                    trenutna_prosojnost = 255;
                }

                // Scale rises 0.99 per second from 0.1, so the zoom reaches 1 after about 0.91 s.
                if (trenutna_velikost < 1)
                {
                    trenutna_velikost += f * hitrost_zoomiranja;
                }
                else
                {
                    trenutna_velikost = 1;
                }

                // Draws scaled about the screen centre with the fading alpha; after the zoom ends,
                // the plain full-screen draw is used and the alpha no longer applies.
                if (trenutna_velikost < 1)
                {
                    spriteBatch.Draw(meni_ozadje, new Vector2(Svet.sirina / 2, Svet.visina / 2), null, pojemanjeBarve(Color.White, trenutna_prosojnost), 0, new Vector2(Svet.sirina / 2, Svet.visina / 2), trenutna_velikost, SpriteEffects.None, 0);
                }
                else
                {
                    spriteBatch.Draw(meni_ozadje, meni_okvir, Color.White);
                }
                spriteBatch.End();
                // Meni draws with its own Begin and End, after this batch has ended.
                meni.Draw(spriteBatch);
                
                
            }
            else if (gameState == GameState.Igra && !pavza_ze_odprta)
            {
                GraphicsDevice.Clear(Color.CornflowerBlue);
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                
                // Lazy world creation: needs the Content manager and runs on the first gameplay
                // frame after konec_igre is set.
                if (konec_igre == true)
                {
                    svet = new Svet();

                    konec_igre = false;
                    svet.naloziSvet(Content.Load<Texture2D>("Ozadje"),Content.Load<Texture2D>("Bomba"), Content.Load<Texture2D>("Stena"),
                        Content.Load<Texture2D>("Trava"), Content.Load<Texture2D>("Ogenj"), Content.Load<Texture2D>("Ovira"),
                        Content.Load<Texture2D>("PowerUpi"), Content.Load<SpriteFont>("Pisave//GameFont"), Content.Load<Texture2D>("SuperBomba"));
                    svet.font = Content.Load<SpriteFont>("Pisave//CrkeInfo");
                }
                // The Svet.ozadje background is stretched over the whole viewport before the board
                // is drawn.
                spriteBatch.Draw(Svet.ozadje, new Rectangle(0, 0, (GraphicsDevice.Viewport.Width), (GraphicsDevice.Viewport.Height)), Color.White);

                svet.Draw(gameTime, spriteBatch);

                // Counts the newlines in the info text; at 15 or more (for example, 15 lines of
                // messages), the text is cleared instead of drawn, so the log starts again empty.
                int stVrstic = 0;
                for (int i = 0; i < svet.info.Length; i++)
                {
                    if ( svet.info[i] == '\n' )
                    {
                        stVrstic++;
                    }
                }

                if (stVrstic < 15)
                {
                    spriteBatch.DrawString(svet.font, svet.info, new Vector2(852, 400), Color.White);
                }
                else
                {
                    svet.info = "";
                }

                // One row per player, 24 px apart starting at y 258 (player 3 is at 330). Columns
                // show name, max bombs, bomb power, lives, speed, super bomb and kick.
                for (int i = 0; i < Svet.vsi_igralci.Count; i++)
                {
                    spriteBatch.DrawString(svet.font, Svet.vsi_igralci[i].Ime, new Vector2(844, ( i * 24 + 258 )), Color.White);
                    spriteBatch.DrawString(svet.font, Svet.vsi_igralci[i].najvec_bomb.ToString(), new Vector2(905, (i * 24 + 258)), Color.White);
                    spriteBatch.DrawString(svet.font, Svet.vsi_igralci[i].moc_bombe.ToString(), new Vector2(925, (i * 24 + 258)), Color.White);
                    spriteBatch.DrawString(svet.font, Svet.vsi_igralci[i].stevilo_zivljenj.ToString(), new Vector2(945, (i * 24 + 258)), Color.White);

                    // Speed is cut to 3 characters, for example 1.25 becomes "1.2"; shorter values
                    // are drawn one pixel further right.
                    if (Svet.vsi_igralci[i].hitrost_igralca.ToString().Length > 3)
                        spriteBatch.DrawString(svet.font, Svet.vsi_igralci[i].hitrost_igralca.ToString().Substring(0,3), new Vector2(962, (i * 24 + 258)), Color.White);
                    else
                        spriteBatch.DrawString(svet.font, Svet.vsi_igralci[i].hitrost_igralca.ToString(), new Vector2(963, (i * 24 + 258)), Color.White);
                    // Booleans are shown by their first letter, "T" or "F".
                    spriteBatch.DrawString(svet.font, Svet.vsi_igralci[i].ima_super_bombo.ToString().Substring(0, 1), new Vector2(985, (i * 24 + 258)), Color.White);
                    spriteBatch.DrawString(svet.font, Svet.vsi_igralci[i].lahko_brca.ToString().Substring(0, 1), new Vector2(1003, (i * 24 + 258)), Color.White);
                    
                }
                spriteBatch.End();
            } 

            base.Draw(gameTime);
        }

        public void switchGlavniMeni()
        {
            // Item 0 starts play, 1 to 3 open submenus, and 5 exits; item 4 or any other index
            // does nothing.
            switch (meni.dobiIzbranoStevilko())
            {
                case 0:
                    gameState = GameState.Igra;
                    break;
                case 1:
                    meni.podmeniMultiplayer();
                    odprt_meni = "submenuMultiplayer";
                    break;
                case 2:
                    meni.podmeniNastavitve(0);
                    meni.nastaviOdprtMeni("submenuSettings");
                    odprt_meni = "submenuSettings";
                    break;
                case 3:
                    meni.podmeniStatistika();
                    meni.nastaviOdprtMeni("submenuStatistics");
                    odprt_meni = "submenuStatistics";
                    break;
                case 5:
                    Exit();
                    break;

            }
        }

        public void switchPodmeniMultiplayer()
        {
            // Items 0 and 1 have no action yet; only item 2 returns to the main menu.
            int izbrano_stevilo = meni.dobiIzbranoStevilko();
            switch (izbrano_stevilo)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    meni.glavniMeni();
                    odprt_meni = "mainMenu";
                    break;
            }
        }

        // STATISTIKE

        public void switchPodmeniStatistika()
        {
            switch (meni.dobiIzbranoStevilko())
            {
                case 0:

                    // Item 0 resets the stored statistics through a fresh Statistika object and
                    // stays on this page.
                    Statistika stat = new Statistika();
                    stat.ponastaviStatistiko();
                    break;
                case 1:
                    meni.glavniMeni();
                    meni.nastaviOdprtMeni("mainMenu");
                    odprt_meni = "mainMenu";
                    break;
            }
        }

        // NASTAVITVE

        public void switchPodmeniNastavitve()
        {
            int izbrano_stevilo = meni.dobiIzbranoStevilko();
            // The page shows one AI toggle per opponent, so rows after the toggles are shifted so
            // that Back always maps to 6. For example, with 1 opponent, row 4 becomes 4+2 = 6.
            if (izbrano_stevilo > 2 + meni.stNasprotnikov)
                izbrano_stevilo += (3 - meni.stNasprotnikov);
            // Diagnostic output of the mapped index and the opponent count.
            System.Diagnostics.Trace.WriteLine(izbrano_stevilo.ToString() + " " + meni.stNasprotnikov.ToString());

            switch (izbrano_stevilo)
            {
                case 0:
                    // Each case rebuilds the settings page with the current selection kept, so
                    // changed values show at once.
                    meni.podmeniNastavitve(meni.trenutno_izbran_element);
                    break;
                case 1:
                    meni.napadalno = (meni.napadalno ^ true);
                    meni.podmeniNastavitve(meni.trenutno_izbran_element);
                    break;
                case 2:
                    // Cycles the opponent count 1 → 2 → 3 → 1, which changes how many toggle rows
                    // the rebuilt page has.
                    if (meni.stNasprotnikov < 3)
                        meni.stNasprotnikov = meni.stNasprotnikov + 1;
                    else
                        meni.stNasprotnikov = 1;
                    meni.podmeniNastavitve(meni.trenutno_izbran_element);
                    break;
                case 3:
                    meni.igralec2_UI = (meni.igralec2_UI ^ true);
                    meni.podmeniNastavitve(meni.trenutno_izbran_element);
                    break;
                case 4:
                    meni.igralec3_UI = (meni.igralec3_UI ^ true);
                    meni.podmeniNastavitve(meni.trenutno_izbran_element);
                    break;
                case 5:
                    meni.igralec4_UI = (meni.igralec4_UI ^ true);
                    meni.podmeniNastavitve(meni.trenutno_izbran_element);
                    break;
                case 6:
                    meni.glavniMeni();
                    meni.nastaviOdprtMeni("mainMenu");
                    odprt_meni = "mainMenu";
                    break;
            }
        }

        // PAVZA

        public void vklopiPavzo()
        {
            pavza_ze_odprta = true;
        }

        public void izklopiPavzo()
        {
            pavza_ze_odprta = false;
        }

        public void koncajIgro()
        {
            konec_igre = true;
        }

        public void switchPodmeniPavza()
        {
            switch (meni.dobiIzbranoStevilko())
            {
                // Resume: clearing odprt_meni stops the pause page from being rebuilt by Update.
                case 0:
                    izklopiPavzo();
                    odprt_meni = null;
                    gameState = GameState.Igra;
                    break;
                // Quit to the main menu: koncajIgro makes the next game start build a new world,
                // and the pause flag is cleared so gameplay can run again.
                case 1:
                    meni.glavniMeni();
                    koncajIgro();
                    meni.nastaviOdprtMeni("mainMenu");
                    odprt_meni = "mainMenu";
                    izklopiPavzo();
                    break;
                // Only marks the Statistics element as active; the page and game state stay
                // unchanged.
                case 2:
                    meni.aktiviran_element = "Statistics";
                    break;

            }
        }
    }
}

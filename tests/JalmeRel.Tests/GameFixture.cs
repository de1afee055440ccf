using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace JalmeRel.Tests;

/// <summary>One game window for all of the game's tests (run under xvfb-run): Initialize and LoadContent run on the first frame.</summary>
public sealed class GameFixture : IDisposable
{
    public readonly Igra1 Game = new();
    public GameFixture() => Game.RunOneFrame();
    public void Dispose() => Game.Dispose();

    public static GameTime Time(double seconds) => new(TimeSpan.FromSeconds(100), TimeSpan.FromSeconds(seconds));

    /// <summary>Runs the game's own Update or Draw for one frame of the given length.</summary>
    public void Frame(string method, double seconds = 1 / 60.0) =>
        typeof(Igra1).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(Game, [Time(seconds)]);

    /// <summary>
    /// Starts a local match as "Local game" does: the game's own Draw builds the world from the layout file.
    /// Obstacles are then cleared (and the frame drawn again) so that a test places what it needs.
    /// </summary>
    public Svet Match(int opponents = 1, bool computer = false, string layout = "Matrika.txt", bool clear = true)
    {
        var m = Igra1.meni;
        m.stNasprotnikov = opponents; m.igralec2_UI = m.igralec3_UI = m.igralec4_UI = computer;
        Svet.odpri = layout;
        Igra1.gameState = Igra1.GameState.Igra; Igra1.konec_igre = true;
        Frame("Draw");
        if (clear)
        {
            for (int x = 0; x < Svet.stolpci_igre; x++)
                for (int y = 0; y < Svet.vrstice_igre; y++)
                    if (Svet.dobiPolje(new Point(x, y)) is Ovira) Svet.odstraniPolje(new Point(x, y));
            Frame("Draw");
        }
        Igra1.gameState = Igra1.GameState.Meni;
        return Igra1.svet;
    }

    /// <summary>Pixel centre of a field cell (the field starts one cell in from the window's corner).</summary>
    public static Vector2 Centre(int x, int y) => new(x * Svet.sirina_polja + 60, y * Svet.visina_polja + 60);

    /// <summary>The keyboard as every player reads it, with the given keys held.</summary>
    public static Tipkovnica Press(params Keys[] keys)
    {
        var vhod = new Tipkovnica();
        for (int i = 0; i < Tipkovnica.najvec_znakov; i++) vhod.trenutno_stanje_tipkovnice[i] = new KeyboardState(keys);
        return vhod;
    }

    public static (int wins, int losses) StatsFile()
    {
        var l = File.ReadAllLines("statistika.txt");
        return (int.Parse(l[0]), int.Parse(l[1]));
    }
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture> { }

/*
 * Checks the game world: building the grid from a layout file, walking and blocking, laying bombs,
 * one step of the computer player, the A* path search, and the key that switches layouts. The
 * fixture builds each match, and the tests reach the grid and players through Svet's static
 * members. A test that changes the static layout name or map counter sets it back at the end, so
 * later matches load the default layout.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace JalmeRel.Tests;

[Collection("Game")]
public class WorldTests(GameFixture fx)
{
    static readonly KeyboardState None = new();

    /// <summary>
    /// Feeds the same held keys to the input handler once per frame. No update time passes between
    /// calls.
    /// </summary>
    static void Steps(Svet svet, int frames, params Keys[] keys)
    {
        for (int i = 0; i < frames; i++) svet.krmiliVhodneNaprave(GameFixture.Press(keys));
    }

    [Fact]
    public void LocalGameBuildsTheWorldFromItsLayoutFileWithPlayersInTheCorners()
    {
        // In the layout file, columns come first, then rows, then one string per grid row. '1'
        // marks a wall.
        string[] rows = ["111111111", "100000001", "101010101", "100000001", "101010101", "100000001", "111111111"];
        string file = Path.GetTempFileName();
        File.WriteAllLines(file, ["9", "7", .. rows]);
        var first = fx.Match();
        var svet = fx.Match(3, computer: true, layout: file, clear: false);
        // Puts the default layout name back so later matches do not load this temp file.
        Svet.odpri = "Matrika.txt";

        Assert.NotSame(first, svet);
        Assert.Equal((9, 7), (Svet.stolpci_igre, Svet.vrstice_igre));
        for (int x = 0; x < 9; x++)
            for (int y = 0; y < 7; y++)
            {
                var cell = Svet.dobiPolje(new Point(x, y));
                // Cells that are not walls are either empty or hold an obstacle.
                if (rows[y][x] == '1') Assert.IsType<Stena>(cell);
                else Assert.True(cell is null or Ovira);
            }
        // The start cells, in player order, are top-left, bottom-right, top-right and bottom-left,
        // just inside the wall border. Each is left empty. Only player 0 has no controlling logic.
        Point[] corners = [new(1, 1), new(7, 5), new(7, 1), new(1, 5)];
        Assert.Equal(4, Svet.preostali_igralci);
        for (int i = 0; i < 4; i++)
        {
            Assert.Null(Svet.dobiPolje(corners[i]));
            Assert.Equal(corners[i], Svet.vsi_igralci[i].pozicija_polja);
            Assert.Equal(i > 0, Svet.vsi_igralci[i].upravlanjeZLogiko != null);
        }
        Assert.Equal("", svet.info);
    }

    [Fact]
    public void WallsAndObstaclesBlockWhileFreeCellsLetPlayersThrough()
    {
        var svet = fx.Match();
        var (ana, bor) = (Svet.vsi_igralci[0], Svet.vsi_igralci[1]);
        // Walking into the wall at (0,1) leaves the player in cell (1,1), with the centre stopped
        // at x=94.
        Steps(svet, 5, Keys.Left);
        Assert.Equal(new Point(1, 1), ana.pozicija_polja);
        Assert.Equal(94, ana.sredisce_igralca.X);

        // a player off the corridor's line slides onto it and turns into it
        ana.nastaviSrediscnoPozicijo(112, 100);
        Steps(svet, 4, Keys.Down);
        // x is pulled from 112 onto the corridor line at 100, and y advances from 100 to 124.
        Assert.Equal(new Vector2(100, 124), ana.sredisce_igralca);
        ana.nastaviSrediscnoPozicijo(100, 100);

        // An obstacle placed in the next cell blocks movement. Once it is removed, ten frames are
        // enough to reach (3,1).
        Svet.nastaviPolje(new Ovira(new Point(2, 1), Svet.PoljeIgralec, 0));
        Steps(svet, 5, Keys.Right);
        Assert.Equal(new Point(1, 1), ana.pozicija_polja);

        Svet.odstraniPolje(new Point(2, 1));
        Steps(svet, 10, Keys.Right);
        Assert.Equal(new Point(3, 1), ana.pozicija_polja);

        // the second local player walks with W/A/S/D and the arrows do not move it
        var start = bor.sredisce_igralca;
        Steps(svet, 1, Keys.W);
        // One frame of W moves the second player up by exactly its speed, and the first player
        // stays where it was.
        Assert.Equal(start - new Vector2(0, bor.hitrost_igralca), bor.sredisce_igralca);
        Assert.Equal(new Point(3, 1), ana.pozicija_polja);
    }

    [Fact]
    public void SpaceLaysABombOnThePlayersCellUpToTheBombLimit()
    {
        var svet = fx.Match();
        var ana = Svet.vsi_igralci[0];
        // Each pass lays a bomb, then walks one cell to the right. The third bomb is not laid at
        // (3,1) because the limit of two bombs has been reached.
        for (int cell = 1; cell <= 3; cell++)
        {
            Steps(svet, 1, Keys.Space);
            Steps(svet, 7, Keys.Right);
        }
        Assert.IsType<Bomba>(Svet.dobiPolje(new Point(1, 1)));
        Assert.Same(ana, Svet.dobiPolje(new Point(2, 1)).lastnik);
        Assert.Null(Svet.dobiPolje(new Point(3, 1)));
        Assert.Equal(2, ana.trenutne_bombe);
    }

    [Fact]
    public void AComputerPlayerStepsToAPowerUpAndBombsARivalBesideIt()
    {
        fx.Match(computer: true);
        var (ana, bor) = (Svet.vsi_igralci[0], Svet.vsi_igralci[1]);
        var start = bor.sredisce_igralca;
        Svet.nastaviPolje(new PowerUp(new Point(16, 15), TipSprita.darilo_bomba, Svet.PoljeIgralec));
        // One thinking step turns the computer player toward the power-up one cell to its left and
        // moves it that way.
        bor.upravlanjeZLogiko.Razmisljam();
        Assert.Equal(Premikanje.Levo, bor.smer_risanja);
        Assert.True(bor.sredisce_igralca.X < start.X);

        Svet.odstraniPolje(new Point(16, 15));
        // With the rival standing on the next cell, the computer player's next step puts a bomb it
        // owns on its own cell, (17,15).
        ana.nastaviSrediscnoPozicijo(GameFixture.Centre(16, 15).X, GameFixture.Centre(16, 15).Y);
        bor.upravlanjeZLogiko.Razmisljam();
        Assert.Same(bor, Svet.dobiPolje(new Point(17, 15))?.lastnik);
    }

    [Fact]
    public void ThePathSearchFindsTheShortestWayOnALongFieldAndStartsAgainFromACellOnIt()
    {
        var grid = new Vozlisce[60, 5];
        for (int x = 0; x < 60; x++)
            for (int y = 0; y < 5; y++) grid[x, y] = new Vozlisce(true, false);
        var search = new poisciPot(grid);
        // On an open 60x5 grid, the shortest path along row 2 from column 0 to column 59 has 59
        // steps. The start cell is not counted.
        Assert.Equal(59, search.isciPotAStar(0, 2, 59, 2).Count);

        // A second search on the same object starts clean: 29 steps from column 30, and the first
        // node's parent is the new start cell.
        var again = search.isciPotAStar(30, 2, 59, 2);
        Assert.Equal(29, again.Count);
        Assert.Equal(new Point(30, 2), again[0].Oce);
    }

    [Fact]
    public void AFreshLayoutKeyPressSwitchesToTheNextLayoutAndEndsTheMatch()
    {
        var svet = fx.Match();
        int next = Igra1.stevec_map;
        Igra1.konec_igre = false;
        // F2 down in both the current and the previous state is not a new press, so nothing
        // happens.
        svet.Update(GameFixture.Time(0.01), new KeyboardState(Keys.F2), new KeyboardState(Keys.F2));
        Assert.False(Igra1.konec_igre);

        // F2 down now and up before counts as a new press. It loads the layout named from the
        // counter and ends the match.
        svet.Update(GameFixture.Time(0.01), new KeyboardState(Keys.F2), None);
        string file = "Matrika" + next + ".txt";
        Assert.Equal(file, Svet.odpri);
        Assert.True(Igra1.konec_igre);
        // The new world's column count matches the first line of the file it loaded.
        Assert.Equal(int.Parse(File.ReadLines(file).First()), Svet.stolpci_igre);
        Igra1.stevec_map = next;
        Svet.odpri = "Matrika.txt";
    }
}

/*
 * Drives bombs and blasts through the shared game fixture: each test starts a cleared local match,
 * places bombs, obstacles or explosions on the static Svet field, then advances either the world's
 * Update through Tick or the game's own Update and Draw through the fixture. Reach uses the
 * compute-only explosion to list a blast's cells without changing the field.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace JalmeRel.Tests;

[Collection("Game")]
public class BombTests(GameFixture fx)
{
    static readonly KeyboardState None = new();

    static void Tick(Svet svet, double seconds) => svet.Update(GameFixture.Time(seconds), None, None);

    static Eksplozija Blast(int x, Igralec owner)
    {
        var e = new Eksplozija(new Point(x, 1), Svet.vsi_igralci, owner, 0f);
        Svet.nastaviPolje(e);
        return e;
    }

    /// <summary>A death animation of more than a second, drawn by the game's own Draw, ends in a respawn or leaves the count.</summary>
    void AfterDeath()
    {
        Igra1.gameState = Igra1.GameState.Igra;
        fx.Frame("Draw", 1.1);
        Igra1.gameState = Igra1.GameState.Meni;
    }

    /// <summary>
    /// With true the constructor only gathers cells, so nothing is destroyed, lit or killed.
    /// </summary>
    static HashSet<Point> Reach(Igralec owner) =>
        new Eksplozija(new Point(1, 1), Svet.vsi_igralci, owner, true).Collisions.Select(c => c.Pozicija).ToHashSet();

    [Fact]
    public void ABombExplodesAfterItsFuseKillsItsOwnerInTheFireAndGoesOut()
    {
        var svet = fx.Match();
        var ana = Svet.vsi_igralci[0];
        svet.krmiliVhodneNaprave(GameFixture.Press(Keys.Space));
        // The fuse is expected to end between 2.0 and 2.6 seconds, and the bomb's slot to be given
        // back when it explodes.
        Tick(svet, 2.0);
        Assert.IsType<Bomba>(Svet.dobiPolje(new Point(1, 1)));
        Tick(svet, 0.6);
        Assert.IsType<Eksplozija>(Svet.dobiPolje(new Point(1, 1)));
        Assert.Equal(0, ana.trenutne_bombe);

        // The explosion's first update kills its owner on its centre; the owner's kills drop to -1
        // and lives go from 3 to 2.
        Tick(svet, 0.01);
        Assert.True(ana.igralec_mrtev);
        Assert.Equal((-1, 2), (ana.ubije, ana.stevilo_zivljenj));
        Tick(svet, 0.4);
        Assert.Null(Svet.dobiPolje(new Point(1, 1)));

        AfterDeath();
        Assert.False(ana.igralec_mrtev);
    }

    [Fact]
    public void TheBlastStopsAtWallsAndAtTheFirstObstacleUnlessASuperBombCarriesIt()
    {
        fx.Match();
        var ana = Svet.vsi_igralci[0];
        Svet.nastaviPolje(new Ovira(new Point(2, 1), Svet.PoljeIgralec, 0));
        // From (1,1) with Ana's power the fire goes two cells down, none up or left, and stops on
        // the obstacle at (2,1); a super bomb carries it on to (3,1).
        Assert.Equal([new(1, 1), new(2, 1), new(1, 2), new(1, 3)], Reach(ana));
        ana.ima_super_bombo = true;
        Assert.Equal([new(1, 1), new(2, 1), new(3, 1), new(1, 2), new(1, 3)], Reach(ana));
    }

    [Fact]
    public void AnObstacleInTheBlastGoesAndLeavesItsPowerUpWhichAPlayerPicksUp()
    {
        var svet = fx.Match();
        var ana = Svet.vsi_igralci[0];
        Ovira ovira;
        // Obstacles are rebuilt until one carries a power-up, since not every one does.
        do ovira = new Ovira(new Point(3, 1), Svet.PoljeIgralec, 0); while (ovira.Nadgradi == null);
        Svet.nastaviPolje(ovira);
        // A blast at (4,1) stops on the obstacle at (3,1), keeping Ana at (1,1) out; its first
        // update removes the obstacle and leaves the power-up there.
        Blast(4, ana);
        Tick(svet, 0.1);
        Assert.Same(ovira.Nadgradi, Svet.dobiPolje(new Point(3, 1)));
        Assert.False(ana.igralec_mrtev);

        Svet.odstraniPolje(new Point(3, 1));
        Svet.nastaviPolje(new PowerUp(new Point(2, 1), TipSprita.darilo_bomba, Svet.PoljeIgralec));
        // Six steps right walk Ana onto (2,1), where the extra-bomb power-up raises her limit to 3
        // and leaves the cell.
        for (int i = 0; i < 6; i++) svet.krmiliVhodneNaprave(GameFixture.Press(Keys.Right));
        Assert.Equal(3, ana.najvec_bomb);
        Assert.Contains("Ana has more bombs", svet.info);
        Assert.Null(Svet.dobiPolje(new Point(2, 1)));
    }

    [Fact]
    public void ABombInTheBlastGoesOffToo()
    {
        var svet = fx.Match();
        var ana = Svet.vsi_igralci[0];
        var first = new Bomba(new Point(5, 1), ana, Svet.vsi_igralci);
        Svet.nastaviPolje(first);
        Svet.nastaviPolje(new Bomba(new Point(7, 1), ana, Svet.vsi_igralci));
        // The first blast reaches two cells right, so its first update sets off the bomb at (7,1).
        first.Detoniraj(0);
        Tick(svet, 0.01);
        Assert.IsType<Eksplozija>(Svet.dobiPolje(new Point(7, 1)));
    }

    [Fact]
    public void AFlameKillsARivalCreditsItsOwnerAndTheRivalRespawnsInItsCorner()
    {
        var svet = fx.Match();
        var (ana, bor) = (Svet.vsi_igralci[0], Svet.vsi_igralci[1]);
        var corner = bor.sredisce_igralca;
        // Bor stands at (4,1), in the blast from (5,1); Ana gets the kill, Bor loses a life, then
        // respawns where he began.
        bor.nastaviSrediscnoPozicijo(GameFixture.Centre(4, 1).X, GameFixture.Centre(4, 1).Y);
        Blast(5, ana);
        Tick(svet, 0.01);
        Assert.True(bor.igralec_mrtev);
        Assert.Equal((1, 2), (ana.ubije, bor.stevilo_zivljenj));

        AfterDeath();
        Assert.False(bor.igralec_mrtev);
        Assert.Equal(corner, bor.sredisce_igralca);
    }

    [Fact]
    public void AKickedBombSlidesUntilTheNextCellIsTaken()
    {
        var svet = fx.Match();
        var (ana, bor) = (Svet.vsi_igralci[0], Svet.vsi_igralci[1]);
        ana.lahko_brca = true;
        Svet.nastaviPolje(new Bomba(new Point(3, 1), bor, Svet.vsi_igralci));
        Svet.nastaviPolje(new Ovira(new Point(6, 1), Svet.PoljeIgralec, 0));
        // Ana walks into Bor's bomb at (3,1) and kicks it; one second, short of the fuse, lets it
        // slide to (5,1), the last free cell before the obstacle.
        for (int i = 0; i < 5; i++) svet.krmiliVhodneNaprave(GameFixture.Press(Keys.Right));
        for (int i = 0; i < 60; i++) Tick(svet, 1 / 60.0);
        Assert.Null(Svet.dobiPolje(new Point(3, 1)));
        Assert.IsType<Bomba>(Svet.dobiPolje(new Point(5, 1)));
    }

    [Fact]
    public void WhenOnePlayerIsLeftTheMatchEndsAndIsScoredForPlayerOne()
    {
        new Statistika().ponastaviStatistiko();
        // Player two loses first, then player one, so the stats file ends with one win and one
        // loss.
        for (int loser = 1; loser >= 0; loser--)
        {
            fx.Match();
            var player = Svet.vsi_igralci[loser];
            player.stevilo_zivljenj = 1;
            player.nastaviSrediscnoPozicijo(GameFixture.Centre(4, 1).X, GameFixture.Centre(4, 1).Y);
            Blast(5, Svet.vsi_igralci[1 - loser]);
            Tick(Igra1.svet, 0.01);
            AfterDeath();
            Assert.Equal(1, Svet.preostali_igralci);

            // the first match was paused and resumed; its end still shows the main menu
            if (loser == 1) { Igra1.meni.podmeniPavza(); fx.Game.switchPodmeniPavza(); }
            // One Update of the running game sees the single survivor, ends the match and returns
            // to the main menu.
            Igra1.gameState = Igra1.GameState.Igra;
            fx.Frame("Update");
            Assert.Equal(Igra1.GameState.Meni, Igra1.gameState);
            Assert.True(Igra1.konec_igre);
            Assert.Equal("Local game", Igra1.meni.dobiIzbranoIme());
        }
        Assert.Equal((1, 1), GameFixture.StatsFile());
        new Statistika().ponastaviStatistiko();
    }

    [Fact]
    public void AComputerPlayerLeavesTheBlastOfItsOwnBombAndTheFieldIsSafeAgainOnceItIsOut()
    {
        var svet = fx.Match(computer: true);
        var bor = Svet.vsi_igralci[1];
        Point cell = bor.pozicija_polja;
        bor.Premakni([Premikanje.postaviBombo], Svet.vsi_igralci);
        Assert.IsType<Bomba>(Svet.dobiPolje(cell));
        var blast = new Eksplozija(cell, Svet.vsi_igralci, bor, true).Collisions.Select(c => c.Pozicija).ToHashSet();

        Igra1.gameState = Igra1.GameState.Igra;
        for (int frame = 0; frame < 180; frame++)
        {
            fx.Frame("Update");
            fx.Frame("Draw");
            // About 2.5 seconds in, near the fuse's end, the computer player must be outside the
            // blast cells.
            if (frame == 148) Assert.DoesNotContain(bor.pozicija_polja, blast);
        }
        Igra1.gameState = Igra1.GameState.Meni;
        Assert.Null(Svet.dobiPolje(cell));
        Assert.False(bor.igralec_mrtev);
        Assert.Equal(3, bor.stevilo_zivljenj);
        // With the fire out, every empty cell is expected to have heuristic 1.
        for (int x = 0; x < Svet.stolpci_igre; x++)
            for (int y = 0; y < Svet.vrstice_igre; y++)
                if (Svet.dobiPolje(new Point(x, y)) == null) Assert.Equal(1, svet.hevristikaDobi(x, y));
    }
}

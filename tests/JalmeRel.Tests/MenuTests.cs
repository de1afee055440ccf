/*
 * Drives the shared menu object through its move and select calls and the game's switch handlers,
 * then checks which row is selected, which flags changed, or what the statistics file holds. Every
 * test in the "Game" collection shares one fixture and the static game state (`Igra1.meni`,
 * `gameState`, `konec_igre`), so tests put back the fields they change before they return. The
 * full-screen test also fakes key presses by editing the keyboard's private key list and running
 * update frames.
 */
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace JalmeRel.Tests;

[Collection("Game")]
public class MenuTests(GameFixture fx)
{
    readonly Meni meni = Igra1.meni;

    /// <summary>
    /// Steps forward until the row with this index is selected. The index must exist in the current
    /// menu, or the loop never ends.
    /// </summary>
    void Select(int index)
    {
        while (meni.dobiIzbranoStevilko() != index) meni.izberiNaslednjega();
    }

    [Fact]
    public void TheGameOpensA1024x768WindowOnTheMainMenu()
    {
        Assert.Equal((1024, 768), (fx.Game.GraphicsDevice.PresentationParameters.BackBufferWidth, fx.Game.GraphicsDevice.PresentationParameters.BackBufferHeight));
        Assert.NotNull(Igra1.svet?.font ?? (object)Igra1.pisava_sporocila);
        meni.glavniMeni();
        Assert.Equal("Local game", meni.dobiIzbranoIme());
    }

    [Fact]
    public void HoldingF1TogglesFullScreenOncePerPress()
    {
        // Reads the keyboard's private static key list through reflection, so adding a key makes
        // the next update see it as held until it is removed.
        var keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        var graphics = (GraphicsDeviceManager)fx.Game.Services.GetService(typeof(IGraphicsDeviceManager));
        bool windowed = graphics.IsFullScreen;
        // Runs one frame with F1 up first, so the next frame sees F1 go from up to down.
        fx.Frame("Update");
        keys.Add(Keys.F1);
        // F1 is held across two frames but the mode flips only once, so the toggle fires on the
        // press and not while the key stays down.
        fx.Frame("Update"); fx.Frame("Update");
        Assert.NotEqual(windowed, graphics.IsFullScreen);
        keys.Remove(Keys.F1);
        // Releasing F1 for a frame and pressing it again counts as a new press and flips the mode
        // back to where it started.
        fx.Frame("Update");
        keys.Add(Keys.F1);
        fx.Frame("Update");
        keys.Remove(Keys.F1);
        Assert.Equal(windowed, graphics.IsFullScreen);
    }

    [Fact]
    public void MenuSelectionWrapsBothWays()
    {
        meni.glavniMeni();
        // Moving back from the first row wraps to the last row, and moving forward from there
        // wraps back to the first.
        meni.izberiPrejsnjega();
        Assert.Equal("Exit", meni.dobiIzbranoIme());
        meni.izberiNaslednjega();
        Assert.Equal("Local game", meni.dobiIzbranoIme());
    }

    [Fact]
    public void MainMenuOpensItsSubmenusAndStartsAMatch()
    {
        // Row 1 of the main menu opens the multiplayer submenu, whose first row is "Create game".
        // Activating that row leaves the selection where it is.
        meni.glavniMeni(); Select(1);
        fx.Game.switchGlavniMeni();
        Assert.Equal("Create game", meni.dobiIzbranoIme());
        fx.Game.switchPodmeniMultiplayer();
        Assert.Equal("Create game", meni.dobiIzbranoIme());
        Select(2);
        fx.Game.switchPodmeniMultiplayer();
        Assert.Equal("Local game", meni.dobiIzbranoIme());

        // Row 3 opens the statistics submenu. Row 1 there returns to the main menu.
        Select(3);
        fx.Game.switchGlavniMeni();
        Assert.Equal("Reset statistics", meni.dobiIzbranoIme());
        Select(1);
        fx.Game.switchPodmeniStatistika();
        Assert.Equal("Local game", meni.dobiIzbranoIme());

        // With "Local game" (row 0) selected, the main menu starts a match. The state is set back
        // to Meni so later tests start from the menu.
        fx.Game.switchGlavniMeni();
        Assert.Equal(Igra1.GameState.Igra, Igra1.gameState);
        Igra1.gameState = Igra1.GameState.Meni;
    }

    [Fact]
    public void SettingsRowsFollowTheOpponentCountAndBackShiftsWithIt()
    {
        // Sets known values first so each toggle below has a visible effect.
        meni.stNasprotnikov = 1; meni.napadalno = true; meni.igralec2_UI = true; meni.igralec4_UI = true;
        meni.glavniMeni(); Select(2);
        fx.Game.switchGlavniMeni();
        Select(1);
        // Row 1 clears `napadalno` and its label then contains "hard".
        fx.Game.switchPodmeniNastavitve();
        Assert.False(meni.napadalno);
        Assert.Contains("hard", meni.dobiIzbranoIme());
        Select(3);
        fx.Game.switchPodmeniNastavitve();
        Assert.Contains("local gamer", meni.dobiIzbranoIme());

        // Two presses on row 2 take the opponent count from 1 to 3, and one more press wraps it
        // back to 1.
        Select(2);
        fx.Game.switchPodmeniNastavitve();
        fx.Game.switchPodmeniNastavitve();
        Assert.Equal(3, meni.stNasprotnikov);
        // With three opponents, the row labelled "Player 3" toggles `igralec4_UI`.
        Select(5);
        Assert.StartsWith("Player 3", meni.dobiIzbranoIme());
        fx.Game.switchPodmeniNastavitve();
        Assert.False(meni.igralec4_UI);
        Select(2);
        fx.Game.switchPodmeniNastavitve();
        Assert.Equal(1, meni.stNasprotnikov);

        // With one opponent, "Back to main menu" is at row 4, so the back row moves as the number
        // of player rows changes.
        Select(4);
        Assert.Equal("Back to main menu", meni.dobiIzbranoIme());
        fx.Game.switchPodmeniNastavitve();
        Assert.Equal("Local game", meni.dobiIzbranoIme());
        meni.napadalno = true; meni.igralec2_UI = true; meni.igralec4_UI = true;
    }

    [Fact]
    public void PauseMenuResumesEndsTheMatchOrShowsStatistics()
    {
        // Pause row 0 resumes the match.
        meni.podmeniPavza();
        Igra1.gameState = Igra1.GameState.Meni;
        fx.Game.switchPodmeniPavza();
        Assert.Equal(Igra1.GameState.Igra, Igra1.gameState);

        meni.podmeniPavza(); Select(2);
        Igra1.gameState = Igra1.GameState.Meni;
        fx.Game.switchPodmeniPavza();
        // `aktiviran_element` is set during Draw from the selected row, so it reads "Statistics"
        // only while that row is selected and is null again after row 0 is drawn.
        fx.Frame("Draw");
        Assert.Equal("Statistics", meni.aktiviran_element);
        Select(0);
        fx.Frame("Draw");
        Assert.Null(meni.aktiviran_element);

        Igra1.konec_igre = false;
        // Row 1 ends the match and returns to the main menu.
        Select(1);
        fx.Game.switchPodmeniPavza();
        Assert.True(Igra1.konec_igre);
        Assert.Equal("Local game", meni.dobiIzbranoIme());
        Igra1.gameState = Igra1.GameState.Meni;
    }

    [Fact]
    public void StatisticsCountWinsAndLossesInTheFileAndResetFromTheMenu()
    {
        // Resets the file first so the counts below start from zero.
        new Statistika().ponastaviStatistiko();
        var s = new Statistika();
        s.pristejZmago(); s.pristejPoraz(); s.pristejPoraz();
        Assert.Equal((1, 2), GameFixture.StatsFile());
        // A fresh instance reads the counts from the file and adds them: 1 win + 2 losses = 3
        // games.
        Assert.Equal(3, new Statistika().steviloOdigranihIger());

        meni.podmeniStatistika();
        // The first row of the statistics submenu writes zero wins and zero losses back to the
        // file.
        fx.Game.switchPodmeniStatistika();
        Assert.Equal((0, 0), GameFixture.StatsFile());
    }
}

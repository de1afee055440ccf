using System.Reflection;
using Microsoft.Xna.Framework;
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

    public static (int wins, int losses) StatsFile()
    {
        var l = File.ReadAllLines("statistika.txt");
        return (int.Parse(l[0]), int.Parse(l[1]));
    }
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture> { }

using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as the host does, with its own saved prefs, and unloads the scene after it.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Each test gets its own prefs file, which Dispose deletes.
    /// </summary>
    readonly string prefs = Path.GetTempFileName();
    readonly StringWriter log = new StringWriter();
    /// <summary>
    /// Kept so Dispose can restore the console after the game's output has been captured into Log.
    /// </summary>
    readonly TextWriter console = Console.Out;
    internal Game game;

    protected GameTest()
    {
        Console.SetOut(log);
        UnityPurchasing.Pay(null);
    }

    internal SceneBuilder Scene
    {
        get { return game.scene; }
    }

    internal GameManager Manager
    {
        get { return game.scene.gameManager; }
    }

    internal string Log
    {
        get { return log.ToString(); }
    }

    // Starts the game with these saved prefs, or, with null, starts it again on the prefs it saved.
    internal void Start(string savedPrefs, params string[] options)
    {
        // A second Start unloads the running scene first, so only one game is ever loaded.
        if (game != null)
        {
            EngineLoop.Unload();
        }
        // With null the file is kept as the game last saved it. Spaces become newlines, so "a=1
        // b=2" is written as two lines.
        if (savedPrefs != null)
        {
            File.WriteAllText(prefs, savedPrefs.Replace(' ', '\n'));
        }
        // The fixed seed makes random draws repeat from run to run.
        game = Game.Start(new[] { "--prefs", prefs, "--seed", "3" }.Concat(options).ToArray());
    }

    internal string Run(params string[] commands)
    {
        return string.Concat(commands.Select(game.Execute));
    }

    internal string Show()
    {
        return game.Show();
    }

    internal void Until(Func<bool> done, float seconds = 30f)
    {
        // This runs 60 frames per game second, so the default 30 seconds allows 1800 frames before
        // the test fails with the current screen.
        for (int frame = 0; !done(); frame++)
        {
            Assert.True(frame < seconds * 60f, "timed out\n" + Show());
            game.Wait(1f / 60f);
        }
    }

    // Runs frames until a firework in flight matches, and returns it.
    internal Firework Await(Func<Firework, bool> match)
    {
        Firework found = null;
        // Fireworks that are inactive, removed or not dynamic bodies cannot be tapped, so they are
        // never returned.
        Until(() => (found = Scene.fireworks.fireworkPool.activePool.Select(o => o.GetComponent<Firework>())
            .FirstOrDefault(f => f.gameObject.activeInHierarchy && !f.removed && f.GetComponent<Rigidbody2D>().bodyType == RigidbodyType2D.Dynamic && match(f))) != null);
        return found;
    }

    internal static float Vy(Firework f)
    {
        return f.GetComponent<Rigidbody2D>().velocity.y;
    }

    internal void Tap(Firework f)
    {
        Run("tap " + At(f.transform.position.x) + " " + At(f.transform.position.y));
    }

    internal static string At(float value)
    {
        // The invariant culture keeps a point as the decimal separator whatever the machine's
        // locale.
        return value.ToString(CultureInfo.InvariantCulture);
    }

    internal void TapTop(FireworkType type)
    {
        // A vertical speed below 0.8 means the firework is near the top of its arc.
        Tap(Await(f => f.type == type && Math.Abs(Vy(f)) < 0.8f));
    }

    internal void Bomb()
    {
        // The bomb is spawned only once play has begun.
        Until(() => Manager.currentState == GameState.Playing);
        Scene.fireworks.SpawnSingleFirework(FireworkType.Bomb);
        Tap(Await(f => f.type == FireworkType.Bomb && f.transform.position.y > -5f));
    }

    // Dies by a bomb, turns the video down and waits for the game-over screen.
    internal void GameOver()
    {
        Bomb();
        Run("skip", "wait 2");
    }

    public void Dispose()
    {
        EngineLoop.Unload();
        Console.SetOut(console);
        File.Delete(prefs);
    }
}

/*
 * Runs the game in a console: a background thread queues typed keys, and each loop turn hands them
 * to the current scene's key table, advances Engine one 1/60 s frame, then prints the scene's name
 * and keys on a scene change or, in Game, a throttled status line built by Screen. The loop sleeps
 * to a fixed schedule and ends once Engine is asked to quit.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: does the engine's part. It loads the main menu, runs about 60 frames a second, turns
/// keys into the buttons' calls or the space key, and prints what the screen shows.
/// </summary>
public static class Program
{
    const float FrameTime = 1 / 60f;

    public static void Main()
    {
        var keys = new ConcurrentQueue<char>();
        new Thread(() =>
        {
            // Ends on -1, which Console.In.Read gives at the end of redirected input; keys are
            // lowercased so that 'P' matches the 'p' entry of the key table.
            for (int c; (c = Console.IsInputRedirected ? Console.In.Read() : Console.ReadKey(true).KeyChar) >= 0;)
                keys.Enqueue(char.ToLowerInvariant((char)c));
        }) { IsBackground = true }.Start();

        Scenes.Register();
        Engine.Load("MainMenu");
        string shownScene = null, shownLine = null;
        var clock = Stopwatch.StartNew();
        for (long frame = 0, lastPrint = 0; !Engine.QuitRequested; frame++)
        {
            while (keys.TryDequeue(out var key))
                if (Scenes.Keys.TryGetValue(key, out var action)) action.call();

            Engine.Frame(FrameTime);

            if (Engine.Scene != shownScene)
            {
                shownScene = Engine.Scene;
                Console.WriteLine($"== {shownScene} ==  keys: " + string.Join(", ", Scenes.Keys.Select(k => $"{(k.Key == ' ' ? "Space" : k.Key.ToString().ToUpper())} {k.Value.what}")));
            }
            else if (Engine.Scene == "Game")
            {
                var (line, busy) = Screen(Scenes.Game);
                // Reprints only a changed line, and no sooner than 6 frames (0.1 s) after the last
                // print while busy, else 30 frames (0.5 s).
                if (line != shownLine && frame - lastPrint >= (busy ? 6 : 30))
                {
                    Console.WriteLine(shownLine = line);
                    lastPrint = frame;
                }
            }
            // Measured from the start, not from the last frame: frame 59 waits until 1.0 s, so a
            // late frame shortens the next wait instead of shifting all later ones.
            var wait = TimeSpan.FromSeconds((frame + 1) * FrameTime) - clock.Elapsed;
            if (wait > TimeSpan.Zero) Thread.Sleep(wait);
        }
    }

    /// <summary>The Game screen in one line, and whether it changes fast (charging or fighting).</summary>
    static (string, bool) Screen(GameScene scene)
    {
        if (scene.FinalScore.gameObject.activeInHierarchy) return ("Final " + scene.FinalScore.text, false);
        var hook = scene.Hook;
        string line = $"{scene.Clock.text}  {scene.Score.text}  {scene.Height.text}";
        bool charging = scene.Gauge.gameObject.activeInHierarchy && scene.Gauge.enabled;
        if (charging) line += $"  gauge {scene.Gauge.fillAmount:0.00}";
        if (hook.fishCaught != null) line += $"  {hook.fishCaught.GetComponent<Fish>().FishTag} on the hook";
        if (hook.fightUI.activeInHierarchy) line += $"  fighting, meter {hook.fightMeterUI.localPosition.y:0.00} (-1 to 1)";
        return (line, charging || hook.fightUI.activeInHierarchy);
    }
}

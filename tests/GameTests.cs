using System;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

// The engine stand-in is one static world: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What the game does, played through the scenes that the start builds: frames stepped by the
/// stand-in, the space key pressed through its Input System.
/// </summary>
public class GameTests
{
    /// <summary>
    /// With fish false the spawner is turned off before any frame runs, so the only fish present
    /// are the ones a test spawns itself.
    /// </summary>
    static GameScene StartGame(bool fish = true)
    {
        Scenes.Register();
        Engine.Load("Game");
        if (!fish) Scenes.Game.Spawner.gameObject.SetActive(false);
        return Scenes.Game;
    }

    /// <summary>
    /// Steps whole frames of 1/60 s while the index is below seconds * 60, so Run(0.5f) steps 30
    /// frames and Run(1 / 60f) steps exactly one.
    /// </summary>
    static void Run(float seconds)
    {
        for (int i = 0; i < seconds * 60; i++) Engine.Frame(1 / 60f);
    }

    static void Press() => InputAction.Press("<Keyboard>/space");

    /// <summary>
    /// Checks done before each frame and gives up after 1200 frames, which is 20 s of game time. It
    /// returns done() again so callers can assert on a timeout. eachFrame runs before its frame is
    /// stepped.
    /// </summary>
    static bool RunUntil(Func<bool> done, Action eachFrame = null)
    {
        for (int i = 0; i < 1200 && !done(); i++)
        {
            eachFrame?.Invoke();
            Run(1 / 60f);
        }
        return done();
    }

    /// <summary>
    /// The first press starts the charge and the second press, half a second later, releases it.
    /// The wait ends once the hook is under y = -1, which is below the splash line at y = 0.
    /// </summary>
    static void Cast(GameScene s)
    {
        Press();
        Run(0.5f);
        Press();
        Assert.True(RunUntil(() => s.Hook.transform.position.y < -1));
    }

    /// <summary>Reels as a player would: pulls between fights, keeps the fight meter up.</summary>
    static bool ReelIn(GameScene s)
    {
        // Counts frames only outside fights, so the pulls between fights land on every tenth such
        // frame: 10, 20, 30.
        int frame = 0;
        return RunUntil(() => !s.Hook.HookLaunched, () =>
        {
            // During a fight it presses only when the meter drops under -0.2, which keeps the
            // meter inside its range without driving it out the top.
            if (s.Hook.fightUI.activeSelf ? s.Hook.fightMeter < -0.2f : ++frame % 10 == 0) Press();
        });
    }

    static Fish[] ActiveFish()
    {
        // Inactive children are fish waiting in the pool, so only the activeSelf ones count as
        // swimming.
        var pool = FishPooler.instance.transform;
        return Enumerable.Range(0, pool.childCount).Select(i => pool.GetChild(i).gameObject)
            .Where(go => go.activeSelf).Select(go => go.GetComponent<Fish>()).ToArray();
    }

    static Fish Spawn(string kind, string temp, Vector3 position)
    {
        // The tags are overwritten so the test chooses kind and temperature. This assumes the pool
        // still has a fish of that kind, since SpawnFromPool can return null.
        var fish = FishPooler.instance.SpawnFromPool(kind, position).GetComponent<Fish>();
        fish.FishTag = kind;
        fish.TempTag = temp;
        return fish;
    }

    /// <summary>A match with a fish of the zones on the cast hook: the one it caught, or one
    /// brought to it.</summary>
    static (GameScene, Fish) HookAFish()
    {
        var s = StartGame();
        Run(0.1f);
        Cast(s);
        // If the cast caught nothing, the first active fish is moved onto the hook. The 0.1 s run
        // that follows lets the new overlap raise the trigger enter.
        if (s.Hook.fishCaught == null) ActiveFish().First().transform.position = s.Hook.transform.position;
        Run(0.1f);
        return (s, s.Hook.fishCaught.GetComponent<Fish>());
    }

    [Fact]
    public void MenuKeysLoadTheirScenesAndQuit()
    {
        Scenes.Register();
        Engine.Load("MainMenu");
        // Goes to options and back, to the script scene and back, then into the game. One frame is
        // stepped before each scene check.
        foreach (var (key, scene) in new[] { ('o', "Opciones"), ('b', "MainMenu"), ('c', "Libreto"), ('b', "MainMenu"), ('p', "Game") })
        {
            Scenes.Keys[key].call();
            Run(1 / 60f);
            Assert.Equal(scene, Engine.Scene);
        }
        Engine.Load("MainMenu");
        Scenes.Keys['q'].call();
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void SpaceKeyReachesTheHook()
    {
        var s = StartGame(false);
        Run(0.1f);
        Press();
        Assert.True(s.Gauge.gameObject.activeSelf);
    }

    [Fact]
    public void TwoPressesChargeThenTheThrowAnimationCasts()
    {
        var s = StartGame(false);
        Run(0.1f);
        Press();
        Run(0.5f);
        // Half a second of charging reads about half full, and another second leaves it in the
        // same range.
        Assert.InRange(s.Gauge.fillAmount, 0.45f, 0.55f);
        Run(1f);
        Assert.InRange(s.Gauge.fillAmount, 0.45f, 0.55f);
        Press();
        Run(0.1f);
        Assert.False(s.Gauge.gameObject.activeSelf);
        Assert.False(s.Hook.HookLaunched);
        // The throw animation launches the hook some frames after the press. Half strength between
        // 8 and 20 is 14, and along normalised (1, 1) that gives x ≈ 14 / 1.414 ≈ 9.9.
        Assert.True(RunUntil(() => s.Hook.HookLaunched));
        // Half strength, between 8 and 20, along (1, 1).
        Assert.InRange(s.Hook.GetComponent<Rigidbody2D>().velocity.x, 9.6f, 10.2f);
        Run(0.1f);
        Assert.False(s.Gauge.enabled);
    }

    [Fact]
    public void CrossingTheSurfaceSplashesAndSwitchesDrag()
    {
        var s = StartGame(false);
        var body = s.Hook.GetComponent<Rigidbody2D>();
        Cast(s);
        // Drag is 5 under water. The line runs from the rod tip at (3, 2.5) to the hook's second
        // child.
        Assert.Equal(5, body.drag);
        var line = s.Hook.GetComponent<LineRenderer>().positions;
        Assert.Equal(new Vector3(3, 2.5f, 0).ToString(), line[0].ToString());
        Assert.Equal(s.Hook.transform.GetChild(1).position.ToString(), line[1].ToString());
        Assert.True(RunUntil(() => !s.Splash.activeSelf));

        // Pushes the hook back up through the surface to check the other direction: a splash
        // again, y at least 0 and air drag 2.
        body.velocity = new Vector2(0, 20);
        Assert.True(RunUntil(() => s.Splash.activeSelf));
        Assert.True(s.Hook.transform.position.y >= 0);
        Assert.Equal(2, body.drag);
        Assert.Equal("splash", s.Hook.GetComponent<AudioSource>().playing.name);
    }

    [Fact]
    public void AnEmptyHookReeledToTheFisherOnlyResets()
    {
        var s = StartGame(false);
        Cast(s);
        // A press during an empty reel pulls the hook toward the fisher, which is negative x.
        Press();
        Assert.True(s.Hook.GetComponent<Rigidbody2D>().velocity.x < -1);
        Assert.True(ReelIn(s));
        Assert.Equal(new Vector3(3, 2.5f, 0).ToString(), s.Hook.transform.GetChild(1).position.ToString());
        Assert.Equal("Score: 0", s.Score.text);
        Assert.NotEqual("catch", s.Hook.GetComponent<AudioSource>().playing.name);
    }

    [Fact]
    public void EachZoneFillsFromItsListsWithFishApart()
    {
        var zones = new[] { ("easy", 4, "carpa tilapia trucha"), ("medium", 3, "tilapia trucha lucio"), ("hard", 2, "lucio esturion") };
        // Spawning is random, so the test repeats ten times. Four frames are enough to fill the
        // zones with 4, 3 and 2 fish, nine in all, which is the count later tests expect.
        for (int n = 0; n < 10; n++)
        {
            StartGame();
            Run(4 / 60f);
            foreach (var (zone, max, kinds) in zones)
            {
                var fish = ActiveFish().Where(f => f.ZoneTag == zone).ToArray();
                Assert.Equal(max, fish.Length);
                Assert.All(fish, f => Assert.Contains(f.FishTag, kinds.Split()));
                Assert.All(fish, f => Assert.Contains(f.TempTag, new[] { "normal", "cold", "hot" }));
                foreach (var f in fish)
                    Assert.All(fish.Where(g => g != f), g => Assert.True(Vector3.Distance(f.transform.position, g.transform.position) > 1.9f));
            }
        }
    }

    [Fact]
    public void FishSwimTurnAtWallsAndShowTheirTemperature()
    {
        var s = StartGame(false);
        Run(0.1f);
        var carpa = Spawn("carpa", "cold", new Vector3(10, -3, 0));
        var tilapia = Spawn("tilapia", "hot", new Vector3(10, -8, 0));
        var lucio = Spawn("lucio", "normal", new Vector3(10, -14, 0));
        Run(0.5f);
        Assert.NotEqual(10, carpa.transform.position.x);
        // The carpa keeps its depth while the tilapia moves up or down. Child 2 marks cold and
        // child 3 marks hot, and a normal fish has its trail off.
        Assert.Equal(-3, carpa.transform.position.y);
        Assert.NotEqual(-8, tilapia.transform.position.y);
        Assert.True(carpa.transform.GetChild(2).gameObject.activeSelf);
        Assert.Equal(new Color(0.3f, 0.6f, 1f), carpa.transform.GetChild(0).GetComponent<TrailRenderer>().material.color);
        Assert.True(tilapia.transform.GetChild(3).gameObject.activeSelf);
        Assert.Equal(new Color(1f, 0.4f, 0.2f), tilapia.transform.GetChild(0).GetComponent<TrailRenderer>().material.color);
        Assert.False(lucio.transform.GetChild(0).GetComponent<TrailRenderer>().enabled);

        var body = carpa.GetComponent<Rigidbody2D>();
        float heading = body.velocity.x;
        // Moves the carpa near the wall it is heading for, to x = 4 when going left and x = 16
        // when going right, then waits for its velocity to change sign.
        carpa.transform.position = new Vector3(heading < 0 ? 4 : 16, -3, 0);
        Assert.True(RunUntil(() => body.velocity.x * heading < 0));

        var lucioBody = lucio.GetComponent<Rigidbody2D>();
        float speed = lucioBody.velocity.magnitude;
        // speed is re-read before every frame, so this waits for a single frame in which the lucio
        // gains more than 1 unit of speed.
        Assert.True(RunUntil(() => lucioBody.velocity.magnitude > speed + 1, () => speed = lucioBody.velocity.magnitude));
    }

    [Fact]
    public void AHookedFishFightsAndIsLostWhenTheMeterLeavesItsRange()
    {
        var (s, fish) = HookAFish();
        Assert.True(s.Hook.fightUI.activeSelf);
        Assert.Equal(s.Hook.transform.GetChild(0).GetChild(1).position.ToString(), fish.transform.position.ToString());
        float meter = s.Hook.fightMeter;
        Run(0.2f);
        Assert.True(s.Hook.fightMeter < meter);
        meter = s.Hook.fightMeter;
        Press();
        // The meter drains over time, and each press raises it at once.
        Assert.True(s.Hook.fightMeter > meter);

        // Pressing every frame pushes the meter out of its range from the top, so the fish is
        // lost.
        Assert.True(RunUntil(() => s.Hook.fishCaught == null, Press));
        Assert.False(fish.gameObject.activeSelf);
        Assert.Contains(fish.gameObject, FishPooler.instance.poolDictionary[fish.FishTag]);
        Assert.False(s.Hook.fightUI.activeSelf);
        // Nine fish are active again even though the lost one went back into its pool queue.
        Assert.Equal(9, ActiveFish().Length);
        // The fight is over: the hook is in plain water and a press pulls it again.
        var body = s.Hook.GetComponent<Rigidbody2D>();
        Assert.Equal(5, body.drag);
        Press();
        Assert.True(body.velocity.magnitude > 1);
    }

    [Fact]
    public void AFishBroughtToTheFisherScoresAndFreesItsPlace()
    {
        var (s, fish) = HookAFish();
        // A normal temperature keeps the score at the fish's own Score, with no multiplier.
        fish.TempTag = "normal";
        Assert.True(ReelIn(s));
        Assert.Equal("Score: " + fish.Score, s.Score.text);
        Assert.False(fish.gameObject.activeSelf);
        Assert.Null(s.Hook.fishCaught);
        Assert.Equal(new Vector3(3, 2.5f, 0).ToString(), s.Hook.transform.GetChild(1).position.ToString());
        Assert.Equal(9, ActiveFish().Length);
    }

    [Fact]
    public void CameraFollowsTheHookUnderWaterAndTheTextShowsItsDepth()
    {
        var s = StartGame(false);
        Run(0.1f);
        Assert.Equal(0, s.Camera.position.y);
        Assert.Equal("Height: 2m", s.Height.text);
        Cast(s);
        Run(0.5f);
        float y = s.Hook.transform.position.y;
        Assert.Equal(y, s.Camera.position.y);
        // The cast to int truncates toward zero, so a hook at y = -3.7 shows "Height: -3m".
        Assert.Equal($"Height: {(int)y}m", s.Height.text);
    }

    [Fact]
    public void TheMatchEndsWithTheFinalScoreThenTheMenuAndPlaysAgain()
    {
        var s = StartGame(false);
        // A 2.5 s match is over after the 2.6 s stepped here. After that the match shows only the
        // final score, and 3 s more returns to the menu.
        s.Manager.matchTime = 2.5f;
        Run(1);
        Assert.Equal("00:01", s.Clock.text);
        Run(1.6f);
        Assert.False(s.Hook.gameObject.activeSelf);
        Assert.False(s.Clock.gameObject.activeSelf);
        Assert.False(s.Score.gameObject.activeSelf);
        Assert.True(s.FinalScore.gameObject.activeSelf);
        Assert.Equal("Score: 0", s.FinalScore.text);
        Assert.Equal("Game", Engine.Scene);
        Run(3);
        Assert.Equal("MainMenu", Engine.Scene);

        // Playing again has to rebuild the pool and refill all nine places.
        Scenes.Keys['p'].call();
        Run(0.2f);
        Assert.True(FishPooler.instance);
        Assert.Equal(9, ActiveFish().Length);
    }

    [Fact]
    public void MusicPlaysAndTheScreenIsDrawnThroughTheEffect()
    {
        var s = StartGame(false);
        Run(1 / 60f);
        Assert.Equal("theme", s.Music.playing.name);
        Assert.Equal(new Color(0.7f, 0.9f, 1f), Graphics.screen.color);
    }

    [Fact]
    public void ScoreCountsColdDoubleAndHotHalfTruncated()
    {
        var s = StartGame(false);
        Run(0.1f);
        // Totals add up across catches. A tilapia is worth 15: cold doubles it to 30, hot halves
        // it to 7.5, which truncates to 7 for 37, and normal adds 15 for 52.
        foreach (var (temp, total) in new[] { ("cold", 30), ("hot", 37), ("normal", 52) })
        {
            s.Hook.fishCaught = Spawn("tilapia", temp, new Vector3(10, -20, 0)).gameObject;
            s.Hook.CatchFish();
            Assert.Equal("Score: " + total, s.Score.text);
        }
    }

    [Fact]
    public void APressWhileTheHookFliesDoesNothing()
    {
        var s = StartGame(false);
        Press();
        Run(0.5f);
        Press();
        Run(0.4f);
        // The hook is launched and still in the air. The third press must leave both its velocity
        // and its sound unchanged.
        Assert.True(s.Hook.HookLaunched && s.Hook.transform.position.y > 0);
        var body = s.Hook.GetComponent<Rigidbody2D>();
        var (velocity, clip) = (body.velocity, s.Hook.GetComponent<AudioSource>().playing);
        Press();
        Assert.Equal(velocity, body.velocity);
        Assert.Same(clip, s.Hook.GetComponent<AudioSource>().playing);
    }

    [Fact]
    public void ThePoolAnswersNullForAnUnknownTagOrAnEmptyQueue()
    {
        StartGame(false);
        Run(0.1f);
        Assert.Null(FishPooler.instance.SpawnFromPool("tiburon", Vector3.zero));
        // With the spawner off, no carpa is out, so twelve come from the pool and the thirteenth
        // call gets null.
        for (int i = 0; i < 12; i++) Assert.NotNull(FishPooler.instance.SpawnFromPool("carpa", new Vector3(10, -20, 0)));
        Assert.Null(FishPooler.instance.SpawnFromPool("carpa", new Vector3(10, -20, 0)));
    }
}

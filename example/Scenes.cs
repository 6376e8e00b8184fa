/*
 * Builds each scene as plain objects in code and registers the builders with Engine by name, so
 * that Engine.Load can run one. Each builder clears and refills the shared Keys table that Program
 * reads every frame, and the Game builder also fills the static Game record that Program's status
 * line reads. Objects are made with Make, given components, and have their fields, private ones
 * too, filled by reflection through Set while Engine is loading, so no script wakes before its
 * references are in place. Each fish kind becomes an inactive prefab object handed to FishPooler
 * in a pool.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>What the Game scene's screen and tests look at.</summary>
public class GameScene
{
    public HookController Hook;
    public GameObject Splash;
    public FishSpawner Spawner;
    public TMP_Text Clock, Score, Height, FinalScore;
    public Image Gauge;
    public GameManager Manager;
    public Transform Camera;
    public AudioSource Music;
}

/// <summary>
/// The scenes that Unity would load from scene files: each builder makes the scene's objects from
/// the game's classes and sets their serialized fields, private ones too, before they wake.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Layer of the side walls; each fish's _whatIsLimit mask is 1 &lt;&lt; 8 = 256, which selects
    /// only this layer.
    /// </summary>
    public const int LimitLayer = 8;
    /// <summary>The current scene's keys: what each does and the call it makes.</summary>
    public static readonly Dictionary<char, (string what, Action call)> Keys = new Dictionary<char, (string, Action)>();
    /// <summary>
    /// Set only by BuildGame and never cleared, so after leaving Game it still holds that scene's
    /// objects.
    /// </summary>
    public static GameScene Game { get; private set; }

    public static void Register()
    {
        // Must run before the first Engine.Load, which looks builders up by name in this table.
        Engine.Scenes["MainMenu"] = () => Menu(m => new Dictionary<char, (string, Action)>
        {
            ['p'] = ("Play", m.Play), ['o'] = ("Opciones", m.Opciones), ['c'] = ("Creditos", m.Creditos), ['q'] = ("Quit", m.QuitGame),
        });
        Engine.Scenes["Opciones"] = Engine.Scenes["Libreto"] = () => Menu(m => new Dictionary<char, (string, Action)> { ['b'] = ("Back", m.BackMenu) });
        Engine.Scenes["Game"] = BuildGame;
    }

    static void Menu(Func<MenuPrincipal, Dictionary<char, (string, Action)>> keys)
    {
        Keys.Clear();
        // The key calls are bound to the MenuPrincipal just created, so each load's keys act on
        // that scene's own menu.
        foreach (var key in keys(Make("Canvas").AddComponent<MenuPrincipal>())) Keys.Add(key.Key, key.Value);
    }

    static void BuildGame()
    {
        Keys.Clear();
        // Space raises started on each enabled InputAction bound to that path; disabled ones
        // ignore it.
        Keys[' '] = ("Pull", () => InputAction.Press("<Keyboard>/space"));
        var scene = Game = new GameScene();

        // The hook: its first child turns with it and holds the seat of a caught fish second.
        var hookObject = Make("Hook", new Vector3(3, 2, 0));
        // Setting the tag here is early enough: during a load, scripts wake only after the builder
        // returns, so they see the final tag and fields.
        hookObject.tag = "Hook";
        Box(hookObject, 0.5f, 0.5f, true);
        var hook = scene.Hook = hookObject.AddComponent<HookController>();
        var pivot = Make("Pivot", Vector3.zero, hookObject.transform);
        Make("Point", new Vector3(0, -0.2f, 0), pivot.transform);
        var seat = Make("FishSeat", new Vector3(0, -0.5f, 0), pivot.transform);
        var tail = Make("Tail", new Vector3(0, 0.3f, 0), hookObject.transform);

        var rodTip = Make("RodTip", new Vector3(3, 2.5f, 0));
        var fisherPoint = Make("FisherPoint", new Vector3(0, 0.5f, 0));
        var fisher = Make("Fisher", new Vector3(0.5f, -0.5f, 0));
        Box(fisher, 3, 5, true);
        fisher.AddComponent<FisherCollider>();

        var puppet = Make("Puppet", new Vector3(0, 1, 0));
        Set(puppet.AddComponent<PuppetController>(), "_hookC", hook);
        var anim = puppet.AddComponent<Animator>();
        // When "endLaunch" is triggered, LaunchHook is sent to the puppet's scripts 0.3 s later.
        anim.AddEvent("endLaunch", 0.3f, "LaunchHook");
        Set(Make("InputManager").AddComponent<InputManager>(), "_hookController", hook);

        // Its animator sends TurnOff 0.5 s after each time it is shown.
        scene.Splash = Effect("Splash", null, 0.5f);
        scene.Splash.transform.position = new Vector3(8, 0, 0);

        var launchUI = Make("LaunchUI");
        var area = Make("GaugeArea", Vector3.zero, launchUI.transform).AddComponent<Image>();
        var fill = scene.Gauge = Make("GaugeFill", Vector3.zero, launchUI.transform).AddComponent<Image>();
        var arrow = Make("Arrow", Vector3.zero, launchUI.transform);
        // The gauge images start hidden; Program's Screen treats an active, enabled GaugeFill as
        // charging.
        area.gameObject.SetActive(false);
        fill.gameObject.SetActive(false);
        Set(launchUI.AddComponent<LaunchUIController>(), "_areaImage", area, "_fillImage", fill,
            "_arrowImage", arrow.AddComponent<Image>(), "_arrowTransform", arrow.AddComponent<RectTransform>(), "_hookC", hook);

        var fightUI = Make("FightUI");
        var meter = Make("FightMeter", Vector3.zero, fightUI.transform);
        fightUI.SetActive(false);

        var audio = hookObject.AddComponent<AudioSource>();
        // Field names must match the game's classes exactly, since an unknown name makes Set fail;
        // numbers are written as 20f and the like so that each boxed value is a float.
        Set(hook, "launchDirection", new Vector2(1, 1), "_maxLaunchStrength", 20f, "_minLaunchStrength", 8f, "_launchStrengthVariationSpeed", 1f,
            "_underwaterDrag", 5f, "_airDrag", 2f, "_pullForce", 10f,
            "fightUI", fightUI, "fightMeterUI", meter.transform, "maxY", 1f, "minY", -1f, "lerpSpeed", 1.5f,
            "_launchStrengthArea", area, "_launchStrengthBar", fill, "_launchStrengthMaxFill", 1f,
            "anim", anim, "_splashVFX", scene.Splash, "_audioSrc", audio,
            "_launchSFX", Clip("launch"), "_splashSFX", Clip("splash"), "_pullSFX", Clip("pull"), "_catchSFX", Clip("catch"),
            "_hookTailPoint", tail.transform, "_launchPoint", rodTip.transform, "_fisherPoint", fisherPoint.transform,
            "_rigidbody2D", hookObject.AddComponent<Rigidbody2D>(), "_lineRenderer", hookObject.AddComponent<LineRenderer>());

        // Walls on the limit layer at both sides of the fishing grounds.
        foreach (var x in new[] { 3f, 17f })
            Box(Make("Wall", new Vector3(x, -12, 0)), 0.5f, 24, false).gameObject.layer = LimitLayer;

        // The pooler gets this list before the pools are added; it is the same list object, so it
        // holds all five by the time the pooler's scripts wake after the build.
        var pools = new List<FishPooler.Pool>();
        var pooler = Make("FishPooler");
        Set(pooler.AddComponent<FishPooler>(), "pools", pools);
        pools.Add(FishPool("carpa", 10, 1.2f, 0.3f));
        pools.Add(FishPool("tilapia", 15, 1.5f, 0.4f));
        pools.Add(FishPool("trucha", 20, 2f, 0.5f));
        pools.Add(FishPool("lucio", 30, 1f, 0.6f));
        pools.Add(FishPool("esturion", 50, 0.8f, 0.8f));

        scene.Spawner = Make("FishSpawner").AddComponent<FishSpawner>();
        // Zones as y ranges: easy -6 to -1, medium -13 to -7, hard -22 to -14; each is a trigger
        // 12 wide centred at x = 10.
        Set(scene.Spawner, "_minDistanceBetweenFishes", 2f, "_hookC", hook,
            "_easyZone", Zone("EasyZone", -3.5f, 5), "_fishesOnEasyZone", new List<GameObject>(), "_maxFishOnEasyZone", 4,
            "_easyZoneFishChance", new[] { "carpa", "carpa", "tilapia", "trucha" }, "_easyZoneTempChance", new[] { "normal", "normal", "cold", "hot" }, "_easyZoneTag", "easy",
            "_mediumZone", Zone("MediumZone", -10, 6), "_fishesOnMediumZone", new List<GameObject>(), "_maxFishOnMediumZone", 3,
            "_mediumZoneFishChance", new[] { "tilapia", "trucha", "lucio" }, "_mediumZoneTempChance", new[] { "normal", "cold", "hot" }, "_mediumZoneTag", "medium",
            "_hardZone", Zone("HardZone", -18, 8), "_fishesOnHardZone", new List<GameObject>(), "_maxFishOnHardZone", 2,
            "_hardZoneFishChance", new[] { "lucio", "esturion", "esturion" }, "_hardZoneTempChance", new[] { "normal", "cold", "hot", "hot" }, "_hardZoneTag", "hard");

        scene.Clock = Text("Clock");
        scene.Score = Text("Score");
        scene.Height = Text("Height");
        scene.FinalScore = Text("FinalScore");
        // Program's Screen shows only the final score once this is active.
        scene.FinalScore.gameObject.SetActive(false);
        Set(Make("ScoreMeter").AddComponent<ScoreMeter>(), "_hook", hook, "_scoreText", scene.Score);
        Set(Make("HeightMeter").AddComponent<HeightMeter>(), "_target", hookObject.transform, "_heightText", scene.Height);
        scene.Manager = Make("GameManager").AddComponent<GameManager>();
        Set(scene.Manager, "timePassedText", scene.Clock, "matchTime", 90f, "hookController", hookObject,
            "crono", scene.Clock.gameObject, "scoreText", scene.Score.gameObject, "finalScoreText", scene.FinalScore.gameObject);

        var camera = Make("Camera", new Vector3(10, 0, -10));
        scene.Camera = camera.transform;
        Set(camera.AddComponent<CameraController>(), "_target", hookObject.transform);
        Set(camera.AddComponent<PostProcessingScript>(), "effect", new Material { color = new Color(0.7f, 0.9f, 1f) });

        var music = Make("Music");
        scene.Music = music.AddComponent<AudioSource>();
        Set(music.AddComponent<TrackManager>(), "audioSrc", scene.Music, "tracks", new[] { Clip("theme") });
    }

    /// <summary>A prefab of one kind of fish, inactive as a prefab asset is, and its pool.</summary>
    static FishPooler.Pool FishPool(string kind, int score, float speed, float fightForce)
    {
        // Kept inactive so the prefab itself never wakes or runs; copies made from it start
        // inactive too, since Copy keeps the active flag.
        var fish = Make(kind);
        fish.SetActive(false);
        var body = fish.AddComponent<Rigidbody2D>();
        body.gravityScale = 0;
        Box(fish, 1.2f, 0.5f, true);
        var trail = Make("Trail", new Vector3(0.6f, 0, 0), fish.transform).AddComponent<TrailRenderer>();
        // The speed range is ±30% of the kind's speed, e.g. 1.5 for tilapia gives 1.05 to 1.95;
        // only lucio gets a nonzero drag range, 1 to 2.
        Set(fish.AddComponent<Fish>(), "_score", score, "_rB", body, "_minMovingSpeed", speed * 0.7f, "_maxMovingSpeed", speed * 1.3f,
            "_minRotationSpeed", 180f, "_maxRotationSpeed", 360f, "_checkDistance", 1f, "_whatIsLimit", (LayerMask)(1 << LimitLayer),
            "_fightTime", 2.5f, "_restTime", 2f, "_fightDrag", 8f, "_fightForce", fightForce,
            "_surpriseVFX", Effect("Surprise", fish.transform, 0.5f),
            "_maxWaveAmplitude", 0.2f, "_minWaveAmplitude", 0.1f, "_maxWaveDuration", 1.5f, "_minWaveDuration", 0.8f,
            "_minStartDelay", 0f, "_maxStartDelay", 1f, "_maxAngle", 15f,
            "_minPropulsion", 3f, "_maxPropulsion", 5f, "_minVelocity", 0.5f, "_minDrag", kind == "lucio" ? 1f : 0f, "_maxDrag", kind == "lucio" ? 2f : 0f,
            "_coldVFX", Effect("Cold", fish.transform, 2f), "_hotVFX", Effect("Hot", fish.transform, 2f), "_trailRenderer", trail,
            "_coldTrailColor", new Color(0.3f, 0.6f, 1f), "_hotTrailColor", new Color(1f, 0.4f, 0.2f), "_fishType", kind);
        return new FishPooler.Pool { tag = kind, prefab = fish, size = 12 };
    }

    /// <summary>An effect that its animation turns off a while after it is shown.</summary>
    static GameObject Effect(string name, Transform parent, float seconds)
    {
        var effect = Make(name, Vector3.zero, parent);
        effect.AddComponent<EffectsController>();
        // A null trigger makes the event start on every enable, so TurnOff reaches this object's
        // scripts, EffectsController among them, that many seconds later.
        effect.AddComponent<Animator>().AddEvent(null, seconds, "TurnOff");
        effect.SetActive(false);
        return effect;
    }

    static Collider2D Zone(string name, float y, float height) => Box(Make(name, new Vector3(10, y, 0)), 12, height, true);

    static Collider2D Box(GameObject owner, float width, float height, bool trigger)
    {
        var box = owner.AddComponent<Collider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    static TMP_Text Text(string name) => Make(name).AddComponent<TMP_Text>();

    static AudioClip Clip(string name) => new AudioClip { name = name };

    static GameObject Make(string name, Vector3 position = default, Transform parent = null)
    {
        var made = new GameObject(name);
        // The parent is set before the position, so the position is local to the parent; with no
        // parent it is the world position.
        made.transform.SetParent(parent);
        made.transform.localPosition = position;
        return made;
    }

    /// <summary>Sets fields by name, as a scene file does: pairs of name and value.</summary>
    static void Set(object target, params object[] fields)
    {
        // Fields come in name-value pairs, so the array length must be even.
        for (int i = 0; i < fields.Length; i += 2)
        {
            // Looked up on the target's runtime type; private fields declared in a base class are
            // not found this way.
            var field = target.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var value = fields[i + 1];
            // A string given for an enum field is parsed as the member name; any other value is
            // stored as is, so its type must match the field.
            field.SetValue(target, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, (string)value) : value);
        }
    }
}

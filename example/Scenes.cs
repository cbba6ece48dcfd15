using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the two scenes in code, as Unity would load them: objects and prefabs under an inactive
/// root, serialized fields set, then the root activated so that Awake sees the values.
/// </summary>
public static class Scenes
{
    public static void LoadGame()
    {
        Engine.Reset();
        var scene = Inactive("GameScene", null);
        var prefabs = Inactive("Prefabs", scene);

        var camera = Obj("Main Camera", scene, 0, 0, "MainCamera");
        camera.transform.position = new Vector3(0, 0, -10);
        Add<Camera>(camera);
        Add<BoxCollider>(Obj("Background", scene, 0, 0, layer: 12), ("size", new Vector3(20, 20, 0.1f)));
        Box(Obj("Left wall", scene, -6.5f, 0, "Bounds"), 1, 14);
        Box(Obj("Right wall", scene, 6.5f, 0, "Bounds"), 1, 14);
        Box(Obj("Top wall", scene, 0, 6.5f, "Bounds"), 14, 1);
        Box(Obj("EndZone", scene, 0, -6.5f, "EndZone"), 14, 1, true);

        var ball = Body(Obj("Ball", prefabs, 0, 0, "Ball"), RigidbodyType2D.Dynamic);
        Add<CircleCollider2D>(ball, ("radius", 0.2f));
        Add<BallController>(ball, ("speed", 8f));

        var shot = Body(Obj("Shot", prefabs, 0, 0, "Shot"), RigidbodyType2D.Kinematic);
        Box(shot, 0.1f, 0.4f, true);
        Add<Mover>(shot, ("velocity", new Vector3(0, 12, 0)));
        Add<ShotController>(shot);

        var powerup = Body(Obj("Powerup", prefabs, 0, 0, "Powerup"), RigidbodyType2D.Kinematic);
        Box(powerup, 0.8f, 0.4f, true);
        Add<MeshRenderer>(powerup, ("sharedMaterials", new[] { new Material() }));
        Add<Mover>(powerup, ("velocity", new Vector3(0, -2.5f, 0)), ("listenToMovementEnabled", true));
        Add<PowerupController>(powerup);

        var block = Body(Obj("Block", prefabs, 0, 0, "Block"), RigidbodyType2D.Kinematic);
        Box(block, 0.9f, 0.4f);
        Add<MeshRenderer>(block, ("sharedMaterials", new[] { new Material() }));
        Add<Mover>(block, ("velocity", new Vector3(0, -0.2f, 0)), ("listenToMovementEnabled", true));
        Add<BlockController>(block, ("powerupPrefab", powerup));

        var paddle = Body(Obj("Paddle", prefabs, 0, -4.5f, "Player", 6), RigidbodyType2D.Dynamic);
        Add<CapsuleCollider2D>(paddle, ("capsuleSize", new Vector2(2, 0.5f)));
        Add<MeshRenderer>(paddle, ("sharedMaterials", new[] { new Material { color = new Color(0.8f, 0.8f, 0.9f) }, new Material() }));
        Add<PaddleController>(paddle, ("speed", 12f), ("ballPrefab", ball), ("shotPrefab", shot),
            ("ballSpawner", Obj("BallSpawner", paddle, 0, 0.6f).transform),
            ("shotSpawners", new List<Transform> { Obj("LeftGun", paddle, -0.8f, 0.3f).transform, Obj("RightGun", paddle, 0.8f, 0.3f).transform }),
            ("fireRateSeconds", 0.25f), ("minYPos", -5f), ("maxYPos", -2f), ("colorEffectDuration", 0.5f));

        var instantiator = Body(Obj("BlockInstantiator", scene, -5, 5.25f), RigidbodyType2D.Kinematic);
        Add<Mover>(instantiator, ("velocity", new Vector3(0, -0.2f, 0)), ("listenToMovementEnabled", true));
        Add<BlockInstantiator>(instantiator, ("blockPrefab", block), ("columns", 11), ("firstRows", 5), ("spacing", new Vector2(1, 0.5f)));

        var canvas = Obj("Canvas", scene, 0, 0, "UICanvas");
        Text Label(GameObject parent, string text) => Add<Text>(Obj("Text", parent), ("text", text));
        var panels = new List<GameObject>();
        foreach (var title in new[] { "Breakout: Space to play", "Playing", "Paused: Escape to resume", "Game over: Space to play again, Escape to leave" })
        {
            panels.Add(Obj(title, canvas));
            Label(panels.Last(), title);
        }
        Add<UIController>(canvas, ("statePanels", panels), ("difficultyText", Label(panels[0], "")),
            ("powerupText", Label(panels[1], "")), ("pointsText", Label(panels[1], "")), ("highScoreText", Label(panels[3], "")),
            ("livesText", Label(canvas, "")), ("scoreText", Label(canvas, "")));

        var game = Obj("GameController", scene);
        var synths = Synths(prefabs, 1f).Where(s => s.name != "AdditiveSynth" && s.name != "TestSynth").ToList();
        Add<AudioController>(Obj("AudioController", game), ("synths", synths));
        var specs = Enum.GetValues<PowerupType>().Select(type => new PowerupSpec
        {
            type = type,
            displayName = type.ToString(),
            color = new Color((int)type % 2, (int)type / 2 % 2, (int)type / 4 % 2),
            duration = type == PowerupType.shoot || type == PowerupType.superBall ? 5f : type == PowerupType.sticky ? 8f : 0f,
        }).ToList();
        Add<GameController>(game, ("paddlePrefab", paddle), ("maxDistanceReversedOnLoss", 2f), ("spawnDelay", 1f),
            ("powerupSpecs", specs), ("difficulties", new List<DifficultyLevel>
            {
                Level(150, 5, 40, 1.5f, 20, 3, 5),
                Level(400, 4, 30, 1.8f, 30, 2, 4),
                Level(1000000, 3, 20, 2.2f, 40, 2, 3),
            }));
        Activate(scene);
    }

    public static void LoadSynths()
    {
        Engine.Reset();
        var scene = Inactive("SynthScene", null);
        var prefabs = Inactive("Prefabs", scene);
        var synths = Synths(prefabs, 1f).Concat(Synths(prefabs, 0.5f)).ToArray();
        Add<SynthTester>(Obj("SynthTester", scene), ("synthObjs", synths));
        Activate(scene);
    }

    /// <summary>Every synth class, the game's under the names it plays them by; f shifts the pitch.</summary>
    static List<GameObject> Synths(GameObject holder, float f)
    {
        GameObject Synth<T>(string name, params (string, object)[] fields) where T : Synthesizer
        {
            var synth = Obj(name, holder);
            Add<AudioLowPassFilter>(synth);
            Add<AudioHighPassFilter>(synth);
            Add<T>(synth, fields.Concat(new (string, object)[] { ("gain", 0.1f), ("attack", 0.005f) }).ToArray());
            return synth;
        }
        return new List<GameObject>
        {
            Synth<AdditiveSynth>("AdditiveSynth", ("frequency", 330.0 * f), ("overtoneQty", 6), ("duration", 0.6f), ("modulateLowPass", true),
                ("maxModulateCutoffFreq", 4000f), ("frequencyLFO", 6.0), ("release", 0.2f)),
            Synth<BlockDestroySynth>("BlockDestroySynth", ("duration", 0.25f / f), ("release", 0.05f)),
            Synth<GameoverSynth>("GameoverSynth", ("frequency1", 220.0 * f), ("frequency2", 146.83 * f), ("note1Duration", 0.4f),
                ("note2Duration", 1f), ("release", 0.3f)),
            Synth<LaserSynth>("LaserSynth", ("frequency", 880.0 * f), ("frequencyLFO", 15.0), ("maxModulateCutoffFreq", 6000f),
                ("duration", 0.2f), ("release", 0.05f)),
            Synth<PaddleSynth>("SpawnSynth", ("mode", PaddleSynthMode.spawn), ("frequency", 440.0 * f), ("duration", 0.6f), ("release", 0.2f)),
            Synth<PaddleSynth>("PaddleBounceSynth", ("mode", PaddleSynthMode.bounce), ("frequency", 660.0 * f), ("duration", 0.15f),
                ("release", 0.05f)),
            Synth<PowerupSynth>("PowerupSynth", ("frequency", 440.0 * f), ("targetFrequency", 880.0 * f), ("riseDuration", 0.2f),
                ("sustainDuration", 0.3f), ("release", 0.1f)),
            Synth<PowerupSynth>("PowerdownSynth", ("frequency", 880.0 * f), ("targetFrequency", 440.0 * f), ("riseDuration", 0.2f),
                ("sustainDuration", 0.3f), ("release", 0.1f)),
            Synth<ReloadSynth>("ReloadSynth", ("mainFreq", 660.0 * f), ("secondaryFreqRatio", 0.25), ("release", 0.2f)),
            Synth<TestSynth>("TestSynth", ("frequency", 440.0 * f), ("frequencyLFO", 8.0), ("maxModulateCutoffFreq", 5000f),
                ("duration", 0.4f), ("modulateHighPass", true), ("minModulateCutoffFreq", 200f), ("release", 0.1f)),
        };
    }

    static DifficultyLevel Level(int scoreThreshold, int minBlocksForIntensity, int maxBlocksForIntensity, float maxSpeedModifier,
        float maxHoldoverIntensity, int minBlocksForDrop, int maxLives) => new DifficultyLevel
    {
        scoreThreshold = scoreThreshold, minBlocksForIntensity = minBlocksForIntensity, maxBlocksForIntensity = maxBlocksForIntensity,
        maxSpeedModifier = maxSpeedModifier, maxHoldoverIntensity = maxHoldoverIntensity, minBlocksForDrop = minBlocksForDrop, maxLives = maxLives,
    };

    static GameObject Inactive(string name, GameObject parent)
    {
        var o = Obj(name, parent);
        o.SetActive(false);
        return o;
    }

    static GameObject Obj(string name, GameObject parent, float x = 0, float y = 0, string tag = "Untagged", int layer = 0)
    {
        var o = new GameObject(name) { tag = tag, layer = layer };
        o.transform.parent = parent?.transform;
        o.transform.localPosition = new Vector3(x, y, 0);
        return o;
    }

    static GameObject Body(GameObject o, RigidbodyType2D type)
    {
        Add<Rigidbody2D>(o, ("bodyType", type));
        return o;
    }

    static void Box(GameObject o, float width, float height, bool trigger = false) =>
        Add<BoxCollider2D>(o, ("boxSize", new Vector2(width, height)), ("isTrigger", trigger));

    /// <summary>Adds a component and sets its serialized fields, private [SerializeField] ones by reflection.</summary>
    static T Add<T>(GameObject o, params (string name, object value)[] fields) where T : Component
    {
        var component = o.AddComponent<T>();
        foreach (var (name, value) in fields)
        {
            Field(typeof(T), name).SetValue(component, value);
        }
        return component;
    }

    static FieldInfo Field(Type type, string name) =>
        type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) ?? Field(type.BaseType, name);

    /// <summary>As Unity's serializer: a serializable class field holds a default instance, a list an
    /// empty list; then the root is activated.</summary>
    static void Activate(GameObject scene)
    {
        foreach (var component in scene.GetComponentsInChildren<Component>(true))
        {
            for (Type type = component.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField));
                    bool serializable = field.FieldType.IsDefined(typeof(SerializableAttribute), false) && field.FieldType.Assembly == typeof(GameController).Assembly
                        || field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>);
                    if (serialized && serializable && field.GetValue(component) == null)
                    {
                        field.SetValue(component, Activator.CreateInstance(field.FieldType));
                    }
                }
            }
        }
        scene.SetActive(true);
    }
}

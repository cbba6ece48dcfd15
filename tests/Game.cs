using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A scene loaded and fed as the example does, with reads of the scripts' private state.</summary>
class Game
{
    public readonly Host host;
    public Game(bool synths = false) { host = new Host(synths); }

    public string Step(string line) => host.Step(line);

    /// <summary>Repeats the step until the UI shows the text, at most that many times; gives the last line.</summary>
    public string StepUntil(string step, string text, int most)
    {
        string line = "";
        for (int i = 0; i < most && !line.Contains(text); i++) line = Step(step);
        return line;
    }

    public static GameController controller => GameController.instance;
    public static PaddleController paddle => controller.livePaddle;
    public static List<BallController> balls => Get<List<BallController>>(controller, "balls");
    public static List<BlockController> blocks => Get<List<BlockController>>(controller, "blocks");
    public static List<ShotController> shots => Get<List<ShotController>>(controller, "shots");
    public static List<PowerupController> powerups => Get<List<PowerupController>>(controller, "powerups");
    public static PowerupSpec Spec(PowerupType type) => controller.powerupSpecs.First(s => s.type == type);

    /// <summary>Starts a game on the chosen difficulty and waits for the paddle.</summary>
    public void Start()
    {
        Step("");
        Step("Space");
        Step("1.1");
    }

    public static bool Sounding(string synth) => Sounding(Get<Dictionary<string, Synthesizer>>(controller.audioController, "synthMap")[synth]);
    public static bool Sounding(Synthesizer synth) =>
        (EnvelopeStage)typeof(Synthesizer).GetProperty("envelopeStage", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(synth) != EnvelopeStage.off;

    /// <summary>A powerup of that kind laid on the paddle, as a broken block drops it.</summary>
    public static void Drop(PowerupType type)
    {
        var prefab = Object.FindObjectOfType<BlockInstantiator>().blockPrefab.GetComponent<BlockController>().powerupPrefab;
        var powerup = Object.Instantiate(prefab, paddle.transform.position + Vector3.up * 0.3f, Quaternion.identity);
        powerup.GetComponent<PowerupController>().spec = Spec(type);
    }

    public static T Get<T>(object target, string field)
    {
        for (var type = target.GetType(); ; type = type.BaseType)
        {
            var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null) return (T)info.GetValue(target);
        }
    }
}

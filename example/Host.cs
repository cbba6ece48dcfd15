using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part for a loaded scene: feeds each step's input to the frames it lasts and tells
/// what the UI shows.
/// </summary>
public class Host
{
    /// <summary>Called with each frame's stereo samples.</summary>
    public Action<float[]> onAudio;

    public Host(bool synths)
    {
        if (synths) Scenes.LoadSynths(); else Scenes.LoadGame();
    }

    /// <summary>One step: KeyCode names held, "mouse X Y", and seconds (default one frame). Returns the UI line.</summary>
    public string Step(string line)
    {
        var keys = new List<KeyCode>();
        float seconds = Engine.frameTime;
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < words.Length; i++)
        {
            if (words[i] == "mouse" && i + 2 < words.Length)
            {
                Input.mousePosition = new Vector3(Number(words[++i]), Number(words[++i]), 0);
            }
            else if (float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
            {
                seconds = value;
            }
            else if (Enum.TryParse(words[i], out KeyCode key))
            {
                keys.Add(key);
            }
            else
            {
                Console.Error.WriteLine("Unknown input: " + words[i]);
            }
        }
        Input.Hold(keys);
        for (int frame = Math.Max(1, (int)Math.Round(seconds / Engine.frameTime)); frame > 0; frame--)
        {
            Engine.Frame();
            onAudio?.Invoke(Engine.audio);
        }
        return UiLine();
    }

    public static string UiLine()
    {
        var canvas = GameObject.FindGameObjectWithTag("UICanvas");
        return canvas == null ? "" : string.Join(" | ", canvas.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => t != ""));
    }

    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);
}

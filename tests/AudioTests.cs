/*
 * Steps the game to check three things about sound. Each Synthesizer subclass must be silent
 * before any Play, audible within ten steps after Play, and silent again later. TestSynth's
 * low-pass modulation must keep the cutoff inside its range. AudioController.Play must start a
 * named synth, pick among a sound's clips, and write a warning to Console.Error for an unknown
 * name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class AudioTests
{
    /// <summary>
    /// Gives the largest absolute value in Engine.audio; Enumerable.Max throws on an empty
    /// sequence, so every check needs some audio present.
    /// </summary>
    static float Loudness() => Engine.audio.Max(System.Math.Abs);

    [Fact]
    public void EverySynthIsSilentBeforePlaySoundsAfterAndFallsSilentAfterItsRelease()
    {
        var game = new Game(synths: true);
        var synths = Game.Get<Synthesizer[]>(Object.FindObjectOfType<SynthTester>(), "synths");
        var classes = typeof(Synthesizer).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Synthesizer)));
        // Assert.Subset checks that its second set lies within the first, so every Synthesizer
        // subclass in the assembly must appear among the tester's synths.
        Assert.Subset(synths.Select(s => s.GetType()).ToHashSet(), classes.ToHashSet());
        game.Step("");
        Assert.Equal(0f, Loudness());
        foreach (var synth in synths)
        {
            synth.Play();
            float loudest = 0f;
            for (int frame = 0; frame < 10; frame++)
            {
                game.Step("");
                loudest = System.Math.Max(loudest, Loudness());
            }
            Assert.True(loudest > 0.001f, synth.name + " is silent after Play");
            // Steps at most 200 more times, stopping as soon as the output reaches zero.
            for (int frame = 0; frame < 200 && Loudness() > 0f; frame++) game.Step("");
            Assert.True(Loudness() == 0f && !Game.Sounding(synth), synth.name + " still sounds");
        }

        var test = synths.OfType<TestSynth>().First();
        test.modulateLowPass = true;
        test.Play();
        for (int frame = 0; frame < 25; frame++)
        {
            game.Step("");
            Assert.InRange(test.GetComponent<AudioLowPassFilter>().cutoffFrequency, test.minModulateCutoffFreq, test.maxModulateCutoffFreq);
        }
    }

    [Fact]
    public void PlayPlaysTheNamedSynthPicksAmongASoundsClipsAndWarnsOfAnUnknownName()
    {
        new Game();
        Game.controller.audioController.Play("LaserSynth");
        Assert.True(Game.Sounding("LaserSynth"));
        Assert.False(Game.Sounding("ReloadSynth"));

        var clips = new[] { new AudioClip(), new AudioClip(), new AudioClip() };
        var sound = new Sound { name = "Hit", clips = clips };
        var holder = new GameObject("Sounds");
        // While the holder is inactive, AddComponent does not wake the controller, so the private
        // fields can be set by reflection before SetActive(true) wakes it.
        holder.SetActive(false);
        var audio = holder.AddComponent<AudioController>();
        typeof(AudioController).GetField("sounds", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(audio, new List<Sound> { sound });
        typeof(AudioController).GetField("synths", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(audio, new List<GameObject>());
        holder.SetActive(true);
        var played = new HashSet<AudioClip>();
        // With three clips picked uniformly, a given clip is missed in all 100 plays with
        // probability about 2.5e-18.
        for (int i = 0; i < 100; i++)
        {
            audio.Play("Hit");
            played.Add(sound.source.clip);
        }
        Assert.Equal(clips.ToHashSet(), played);

        var error = new StringWriter();
        var before = System.Console.Error;
        System.Console.SetError(error);
        try { audio.Play("Nothing"); } finally { System.Console.SetError(before); }
        Assert.Contains("'Nothing' not found", error.ToString());
    }
}

using System;
using System.IO;

/// <summary>
/// The start: loads the game scene (or with "synths" the SynthTester scene), runs one step a line of
/// standard input and prints the UI after each; --wav FILE writes what the scene sounds like.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        int wavAt = Array.IndexOf(args, "--wav");
        var host = new Host(Array.IndexOf(args, "synths") >= 0);
        using var wav = wavAt >= 0 && wavAt + 1 < args.Length ? new WavWriter(args[wavAt + 1]) : null;
        if (wav != null) host.onAudio = wav.Write;
        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            Console.WriteLine(host.Step(line));
        }
        return 0;
    }
}

/// <summary>16-bit PCM, 48 kHz, stereo; the sizes are written when it is closed.</summary>
public sealed class WavWriter : IDisposable
{
    readonly BinaryWriter writer;
    int dataBytes;

    public WavWriter(string path)
    {
        writer = new BinaryWriter(File.Create(path));
        writer.Write(new byte[44]);
    }

    public void Write(float[] samples)
    {
        foreach (float sample in samples)
        {
            writer.Write((short)(Math.Clamp(sample, -1f, 1f) * short.MaxValue));
        }
        dataBytes += samples.Length * 2;
    }

    public void Dispose()
    {
        writer.Seek(0, SeekOrigin.Begin);
        writer.Write("RIFF"u8);
        writer.Write(36 + dataBytes);
        writer.Write("WAVEfmt "u8);
        writer.Write(16);
        writer.Write((short)1);
        writer.Write((short)2);
        writer.Write(48000);
        writer.Write(48000 * 4);
        writer.Write((short)4);
        writer.Write((short)16);
        writer.Write("data"u8);
        writer.Write(dataBytes);
        writer.Dispose();
    }
}

/// <summary>
/// The two mixes of PaddleSynth: a paddle spawning, a ball bouncing off it.
/// </summary>
public enum PaddleSynthMode {spawn, bounce}

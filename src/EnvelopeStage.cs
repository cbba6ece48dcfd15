/// <summary>
/// Stages of Synthesizer's envelope; off comes first, so a new synth is silent until Play.
/// </summary>
public enum EnvelopeStage {off, attack, sustain, release}

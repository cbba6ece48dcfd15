/*
 * Base class of the procedural synths. Unity calls OnAudioFilterRead on the audio thread with an
 * interleaved buffer. For each frame, the base steps an attack–sustain–release envelope, asks the
 * subclass for one mono sample through ComputeSample, and writes it to every channel. Play resets
 * the envelope and the sample count behind timeSincePlay, and BeforeCompute runs once per buffer
 * for per-buffer setup. Subclasses end a sound by setting envelopeStage to release; the envelope
 * then falls to 0 and computing stops.
 */
using UnityEngine;
using UnityEngine.Audio;

public abstract class Synthesizer : MonoBehaviour
{
    [Header("Base Synth settings")]
    [Range(0.001f, 1f)]
    [Tooltip("Attack (seconds)")]
    public float attack = 0.001f;
    
    [Range(0.001f, 1f)]
    [Tooltip("Release (seconds)")]
    public float release = 0.001f;

    [Range(0,1)]
    public float gain = 0.03f;

    EnvelopeStage _envelopeStage;

    protected const float TAU = 6.2831855f;

    float maxEnvelope = 1;

    double attackIncrement;

    double releaseIncrement;

    double currentEnvelope;

    protected double sampleRate;
    protected int sampleSincePlay;

    protected AudioHighPassFilter highPass;
    protected AudioLowPassFilter lowPass;

    protected abstract float ComputeSample();
    
    protected virtual void Awake()
    {
        envelopeStage = EnvelopeStage.off;
        sampleRate = AudioSettings.outputSampleRate;
        sampleSincePlay = 0;

        // attack and release are read only here, so changing them after Awake does not change the
        // rates. At 48 kHz, an attack of 0.001 s gives a step of 1/48, which reaches full level in
        // about 48 samples.
        attackIncrement = GetLinearIncrement(attack);
        releaseIncrement = GetLinearIncrement(release);
        
        highPass = GetComponent<AudioHighPassFilter>();
        lowPass = GetComponent<AudioLowPassFilter>();
    }

    public virtual void Play()
    {
        envelopeStage = EnvelopeStage.attack;
        currentEnvelope = 0;
        sampleSincePlay = 0;
    }

    protected virtual void BeforeCompute()
    {
    }
    
    public void OnAudioFilterRead(float[] data, int channels)
    {
        BeforeCompute();

        for (int i = 0; i < data.Length; i += channels)
        {
            // Sustain has no case, so the envelope holds wherever the attack left it.
            switch (envelopeStage)
            {
                case EnvelopeStage.attack:
                    // Checks before adding, so the envelope can end up to one step above 1 when
                    // sustain begins.
                    if (currentEnvelope <= maxEnvelope)
                    {
                        currentEnvelope += attackIncrement;
                    }

                    else
                    {
                        envelopeStage = EnvelopeStage.sustain;
                    }    
                    break;

                case EnvelopeStage.release:
                    currentEnvelope -= releaseIncrement;

                    if (currentEnvelope <= 0)
                    {
                        envelopeStage = EnvelopeStage.off;
                        currentEnvelope = 0;
                    }    
                    break;

                case EnvelopeStage.off:
                    break;
            }

            float audioSample = 0;
            
            if (envelopeStage != EnvelopeStage.off)
            {
                // Counted before ComputeSample, so the first sample sees a time of one sample
                // rather than 0; nothing advances while the stage is off.
                sampleSincePlay++;

                audioSample = (float)currentEnvelope * ComputeSample();
            }

            for (int j = 0; j < channels; j++)
            {
                data[i + j] = audioSample;
            }
        }
    }
    
    protected double timeSincePlay {
        get
        {
            // An integer count divided by a double rate: 24000 samples at 48 kHz is 0.5 s.
            return sampleSincePlay / sampleRate;
        }
    }

    protected double GetSinusoidalIncrement(double frequency)
    {
        // Radians per sample: 440 Hz at 48 kHz gives about 0.0576.
        return frequency * TAU / sampleRate;
    }
    
    protected double GetLinearIncrement(float duration, float max = 1, float min = 0)
    {
        return (max - min) / (sampleRate * duration);
    }

    protected double GetQuadIncrement(float duration, double currentTime, float max = 1)
    {
        // The per-sample slope of max·(2t/d − t²/d²), which runs from 0 to max over duration d
        // with zero slope at the end. With d of 0.5 and max of 1, it is 4/sampleRate at t 0,
        // 2/sampleRate at 0.25, 0 at 0.5, and negative beyond that.
        return ((-2 * max * currentTime / Mathf.Pow(duration, 2)) + 2 * max / duration) / sampleRate;
    }

    protected float Sin(float phase)
    {
        return Mathf.Sin(phase);
    }

    protected float Square(float phase)
    {
        if (Sin(phase) >= 0)
        {
            return 1;
        }

        return -1;
    }
    
    protected float Triangle(float phase)
    {
        // PingPong with length 2 repeats every 4 units, giving 1 at phase 0, −1 at 2, and 1 again
        // at 4.
        return 1 - Mathf.PingPong(phase, 2);
    }

    protected float HalfTriangle(float phase)
    {
        return Mathf.PingPong(phase, 1);
    }

    protected float Sawtooth(float phase)
    {
        // Falls from 1 to −1 over each TAU of phase.
        return 1 - 2 * Mathf.Repeat(phase, TAU) / TAU;
    }

    protected EnvelopeStage envelopeStage {
        get
        {
            return _envelopeStage;
        }

        set
        {
            if (value == _envelopeStage)
            {
                return;
            }

            _envelopeStage = value;
        }
    }
}

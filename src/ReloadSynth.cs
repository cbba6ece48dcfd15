/*
 * Plays a pitch drop. FixedUpdate shrinks a frequency multiplier from 1 toward a floor of 0.05 and
 * requests the release when it gets there. Meanwhile the audio callback multiplies a sine at
 * mainFreq times that multiplier by a 0-to-1 triangle at a second, fixed frequency.
 */
using UnityEngine;

public class ReloadSynth : Synthesizer
{
    [Header("Subclass Synth settings")]
    
    [Range(10, 20000)]
    public double mainFreq;
    
    [Range(0.1f, 10f)]
    public double secondaryFreqRatio;
    
    double increment;
    double increment2;
    double phase;
    double phase2;

    float freqModifier;
    float volume;

    protected override void Awake()
    {
        base.Awake();
        
        freqModifier = 0;
        volume = 0;
    }
    
    public override void Play()
    {
        base.Play();

        volume = 1;
        freqModifier = 1;
    }
    
    void FixedUpdate()
    {
        if (freqModifier > 0)
        {
            float end = 0.05f;
            // Multiplies by 0.8 on each fixed step. Since 0.8^14 is below 0.05, the clamp pins the
            // value to exactly 0.05 on the fourteenth step, and the equality check then catches
            // it.
            freqModifier = Mathf.Clamp(freqModifier * 0.8f, end, freqModifier);

            if (freqModifier == end)
            {
                envelopeStage = EnvelopeStage.release;
            }
        }
    }
    
    protected override void BeforeCompute()
    {
        base.BeforeCompute();

        // Set once per buffer, so the pitch changes in steps, one per buffer.
        increment = GetSinusoidalIncrement(mainFreq * freqModifier);
        increment2 = GetSinusoidalIncrement(mainFreq * secondaryFreqRatio);
    }

    protected override float ComputeSample()
    {
        phase += increment;
        phase2 += increment2;

        if (phase > TAU)
        {
            phase = 0;
        }

        if (phase2 > TAU)
        {
            phase2 = 0;
        }

        // volume is 0 until the first Play, so nothing is heard before then.
        return volume * Mathf.Clamp(
            gain * (Sin((float)phase) * HalfTriangle((float)phase2)),
        -gain, gain);
    }
    
}

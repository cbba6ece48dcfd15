/*
 * Plays a rising, then fading chord of five oscillators at fixed ratios above a base frequency.
 * For riseDuration the base glides linearly from frequency to targetFrequency at full level. It
 * then holds targetFrequency while a quadratic ramp brings the level from 1 to 0 over
 * sustainDuration. The base envelope releases after both phases.
 */
using UnityEngine;

public class PowerupSynth : Synthesizer
{
    private int oscillatorQty = 5;

    [Header("Subclass Synth settings")]
    [Range(0, 20000)]
    public double frequency = 440;

    [Range(0, 20000)]
    public double targetFrequency = 440;

    public double ratio1 = 1.498;
    public double ratio2 = 1.26;
    public double ratio3 = 1.782;
    public double ratio4 = 2;

    public float riseDuration = 0.5f;

    public float sustainDuration = 0.5f;

    double linearIncrement;

    double linearPhase;

    double quadIncrement;

    double quadPhase;

    double[] increments;

    double[] phases;
    
    protected override void Awake()
    {
        base.Awake();
        linearPhase = 0;
        quadPhase = 0;
        
        increments = new double[oscillatorQty];
        phases = new double[oscillatorQty];
    }
    
    public override void Play()
    {
        base.Play();
        
        linearPhase = 1;
        // Both ramps start at 1: linearPhase is the multiplier on frequency, and quadPhase is the
        // output level.
        quadPhase = 1;
       
        for (int i = 0; i < oscillatorQty; i++)
        {
            phases[i] = 0;
        }
    }
    
    protected override void BeforeCompute()
    {
        base.BeforeCompute();
        
        // Target over start frequency. For 440 rising to 880 it is 2, and
        // linearPhase climbs from 1 to 2.
        double frequencyRatio = targetFrequency / frequency;

        // Moves linearPhase by frequencyRatio - 1 over riseDuration. It is recomputed on each
        // buffer, so edits to either frequency apply while the sound plays.
        linearIncrement = GetLinearIncrement(riseDuration, (float)frequencyRatio, 1f);
    }

    protected override float ComputeSample()
    {
        double timePlayed = timeSincePlay;

        double freq;

        if (timePlayed < riseDuration)
        {
            freq = frequency * linearPhase;

            // Held at 1 so the fade starts from full level when the rise ends.
            quadPhase = 1;
        }

        else
        {
            freq = targetFrequency;

            // During the release, the time past the rise exceeds sustainDuration, so the step
            // turns negative and quadPhase climbs back above 0 while the envelope fades.
            quadIncrement = GetQuadIncrement(sustainDuration, timePlayed - riseDuration);
            quadPhase -= quadIncrement;
        }

        increments[0] = GetSinusoidalIncrement(freq);
        increments[1] = GetSinusoidalIncrement(freq * ratio1);
        increments[2] = GetSinusoidalIncrement(freq * ratio2);
        increments[3] = GetSinusoidalIncrement(freq * ratio3);
        increments[4] = GetSinusoidalIncrement(freq * ratio4);

        linearPhase += linearIncrement;

        for (int i = 0; i < oscillatorQty; i++)
        {
            phases[i] += increments[i];
            
            if (phases[i] > TAU)
            {
                phases[i] = 0;
            }
        }

        if (timePlayed > riseDuration + sustainDuration)
        {
            envelopeStage = EnvelopeStage.release;
        }

        // The triangle is weighted at half the level of each of the four sines.
        return gain * (float)quadPhase * (
        0.5f * Triangle((float)phases[0])
        + Sin((float)phases[1])
        + Sin((float)phases[2])
        + Sin((float)phases[3])
        + Sin((float)phases[4])
        );

    }
}

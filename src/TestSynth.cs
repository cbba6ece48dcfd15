/*
 * A variant of the laser sound with filter options. The same four oscillators follow a 0-to-1 LFO
 * shape and fade along a quadratic ramp from 1 to 0 over duration. FixedUpdate can sweep the low-
 * and high-pass cutoffs with the sine of the LFO phase. With modulateLowPass off, the low-pass
 * cutoff follows the ramp instead and closes as the sound fades. The base envelope releases once
 * duration passes.
 */
using UnityEngine;
using UnityEngine.Audio;

public class TestSynth : Synthesizer
{
    private int oscillatorQty = 4;

    [Header("Subclass Synth settings")]
    
    [Range(0, 20000)]
    public double frequency = 440;
    
    [Range(0, 50)]
    public double frequencyLFO = 10;
    
    public double ratio1 = 1.498;
    public double ratio2 = 1.335;
    public double ratio3 = 1.682;
    
    public bool modulateHighPass;

    public bool modulateLowPass;
    
    [Range(0, 20000)]
    public float maxModulateCutoffFreq;
    
    public float minModulateCutoffFreq = 400;
    
    public float duration = 0.5f;

    double linearIncrement;

    double linearPhase;

    double quadIncrement;

    double quadPhase;

    double incrementLFO;

    double phaseLFO;

    double[] increments;

    double[] phases;

    System.Random rand;

    protected override void Awake()
    {
        base.Awake();
        linearPhase = 0;
        quadPhase = 0;
        
        increments = new double[oscillatorQty];
        phases = new double[oscillatorQty];

        rand = new System.Random();
    }
    
    public override void Play()
    {
        base.Play();
        linearPhase = 0;

        // sin(TAU/4) is 1, so a filter sweep starts at the maximum cutoff.
        phaseLFO = TAU / 4f;
        
        quadPhase = 1;
       
        for (int i = 0; i < oscillatorQty; i++)
        {
            phases[i] = 0;
        }
    }

    void FixedUpdate()
    {
        if (envelopeStage != EnvelopeStage.off)
        {
            if (modulateLowPass)
            {
                lowPass.cutoffFrequency = minModulateCutoffFreq + (maxModulateCutoffFreq - minModulateCutoffFreq) * (0.5f + 0.5f * Sin((float)phaseLFO));
            }

            if (modulateHighPass)
            {
                // Needs an AudioHighPassFilter on the object when modulateHighPass is set.
                highPass.cutoffFrequency = minModulateCutoffFreq + (maxModulateCutoffFreq - minModulateCutoffFreq) * (0.5f + 0.5f * Sin((float)phaseLFO));
            }

            if (!modulateLowPass)
            {
                // With a max of 8000 and quadPhase 0.25, the cutoff is 2000 Hz. An
                // AudioLowPassFilter is needed on the object whichever way modulateLowPass is set.
                lowPass.cutoffFrequency = maxModulateCutoffFreq * (float)quadPhase;
            }
        }
    }
    
    protected override void BeforeCompute()
    {
        base.BeforeCompute();
        
        linearIncrement = GetLinearIncrement(duration);

        incrementLFO = GetSinusoidalIncrement(frequencyLFO);
    }

    protected override float ComputeSample()
    {
        double timePlayed = timeSincePlay;

        phaseLFO += incrementLFO;
        // HalfTriangle runs 0..1..0 every 2 units of phase; at the starting phase of about 1.57 it
        // is about 0.43.
        float lfo = HalfTriangle((float)phaseLFO);

        increments[0] = GetSinusoidalIncrement(frequency * lfo);
        increments[1] = GetSinusoidalIncrement(frequency * ratio1 * lfo);
        increments[2] = GetSinusoidalIncrement(frequency * ratio2 * lfo);
        // Only the fourth oscillator is also scaled by quadPhase, so it alone sinks to 0 Hz over
        // duration.
        increments[3] = GetSinusoidalIncrement(frequency * ratio3 * quadPhase * lfo);

        // Stopping at duration keeps quadPhase at 0, rather than letting the quadratic step, which
        // is negative past duration, raise it.
        quadIncrement = timePlayed < duration ? GetQuadIncrement(duration, timePlayed) : 0;
        quadPhase -= quadIncrement;

        linearPhase += linearIncrement;

        double output = 0;
        
        for (int i = 0; i < oscillatorQty; i++)
        {
            phases[i] += increments[i];
            
            if (phases[i] > TAU)
            {
                phases[i] = 0;
            }
            
            output += Sin((float)phases[i]) / (i + 1);
        }

        if (timePlayed > duration)
        {
            envelopeStage = EnvelopeStage.release;
        }

        if (phaseLFO > TAU)
        {
            phaseLFO = 0;
        }
        
        // quadPhase is 0 after duration, so the release is silent. Square is always +1 or −1,
        // which makes it the loudest of the four terms.
        return gain * (float)quadPhase *
        (
            Square((float)phases[0]) 
            + Sin((float)phases[1])
            + Sin((float)phases[2])
            + Sin((float)phases[3])
        );
    }
}

/*
 * Plays a falling, wobbling tone. ComputeSample scales four oscillator frequencies by a 0-to-1 LFO
 * shape, and scales the output by a quadratic ramp that falls from 1 to 0 over duration.
 * FixedUpdate, on the main thread, reads the same ramp to close the low-pass filter as the sound
 * fades. The base envelope takes over once duration passes.
 */
using UnityEngine;

public class LaserSynth : Synthesizer
{
    private int oscillatorQty = 4;
    
    [Header("Subclass Synth settings")]
    [Range(0, 20000)]
    public double frequency = 440;
    
    [Range(0, 50)]
    public double frequencyLFO = 10;
    
    [Range(0, 20000)]
    public float maxModulateCutoffFreq;
    
    public double ratio1 = 1.498;
    public double ratio2 = 1.335;
    public double ratio3 = 1.682;
    
    public float duration = 0.5f;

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
        quadPhase = 0;
        
        increments = new double[oscillatorQty];
        phases = new double[oscillatorQty];
    }
    
    public override void Play()
    {
        base.Play();
        
        // Starts the LFO a quarter turn in; HalfTriangle of about 1.57 is about 0.43, so the first
        // pitch is roughly 43% of full.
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
            // Needs an AudioLowPassFilter on the object, which base Awake finds; with a max of
            // 8000 and quadPhase 0.5, the cutoff is 4000 Hz.
            lowPass.cutoffFrequency = maxModulateCutoffFreq * (float)quadPhase;
        }
    }
    
    protected override void BeforeCompute()
    {
        base.BeforeCompute();
        
        incrementLFO = GetSinusoidalIncrement(frequencyLFO);
    }

    protected override float ComputeSample()
    {
        double timePlayed = timeSincePlay;

        phaseLFO += incrementLFO;
        // HalfTriangle runs from 0 to 1 and back every 2 units of phase, and phaseLFO resets to 0
        // once it passes TAU.
        float lfo = HalfTriangle((float)phaseLFO);

        increments[0] = GetSinusoidalIncrement(frequency * lfo);
        increments[1] = GetSinusoidalIncrement(frequency * ratio1 * lfo);
        increments[2] = GetSinusoidalIncrement(frequency * ratio2 * lfo);
        // The fourth oscillator also follows quadPhase, so its pitch sinks to 0 along with the
        // fade.
        increments[3] = GetSinusoidalIncrement(frequency * ratio3 * quadPhase * lfo);

        // Stopping at duration holds quadPhase at 0, instead of letting the negative steps past
        // duration raise it again.
        quadIncrement = timePlayed < duration ? GetQuadIncrement(duration, timePlayed) : 0;
        quadPhase -= quadIncrement;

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
        
        // quadPhase stays at 0 after duration, so the release adds no sound.
        return gain * (float)quadPhase *
        (
            Square((float)phases[0]) 
            + Sin((float)phases[1])
            + Sin((float)phases[2])
            + Sin((float)phases[3])
        );
    }
}

/*
 * Plays a decaying additive tone. Once per audio buffer, BeforeCompute sets the per-sample phase
 * step of each overtone and of an LFO. ComputeSample then advances every phase, sums the
 * overtones, fades the sum along a quadratic ramp and requests the release once duration has
 * passed. FixedUpdate runs on the main thread, reads the LFO phase that the audio side advances,
 * and sweeps the filter cutoffs from it while a sound is playing.
 */
using UnityEngine;

public class AdditiveSynth : Synthesizer
{
    [Header("Subclass Synth settings")]
    
    [Range(0, 20000)]
    public double frequency = 440;
    
    [Range(0, 50)]
    public double frequencyLFO = 10;
    
    public bool modulateHighPass;

    public bool modulateLowPass;
    
    [Range(0, 20000)]
    public float maxModulateCutoffFreq;
    
    public float minModulateCutoffFreq = 400;

    public float duration = 0.5f;

    double quadIncrement;

    double quadPhase;

    double incrementLFO;

    double phaseLFO;
    
    /// <summary>
    /// Awake reads this to size the arrays, and the loops below run up to it, so it must keep the
    /// value it had at Awake.
    /// </summary>
    public int overtoneQty;
    
    double[] increments;

    double[] phases;
    
    protected override void Awake()
    {
        base.Awake();
        quadPhase = 0;
        
        increments = new double[overtoneQty];
        phases = new double[overtoneQty];
    }
    
    public override void Play()
    {
        base.Play();
        quadPhase = 0;
       
        for (int i = 0; i < overtoneQty; i++)
        {
            phases[i] = 0;
        }
    }
    
    void FixedUpdate()
    {
        if (envelopeStage != EnvelopeStage.off)
        {
            // An AudioLowPassFilter must be on the same object when this flag is set, since the
            // base Awake looks the filter up there; the high-pass flag likewise needs an
            // AudioHighPassFilter.
            if (modulateLowPass)
            {
                // Maps the sine from -1..1 onto min..max; with min 400 and max 2000, a sine of 0
                // gives 1200 Hz.
                lowPass.cutoffFrequency = minModulateCutoffFreq + (maxModulateCutoffFreq - minModulateCutoffFreq) * (0.5f + 0.5f * Sin((float)phaseLFO));
            }

            if (modulateHighPass)
            {
                highPass.cutoffFrequency = minModulateCutoffFreq + (maxModulateCutoffFreq - minModulateCutoffFreq) * (0.5f + 0.5f * Sin((float)phaseLFO));
            }
        }
    }
   
    protected override void BeforeCompute()
    {
        base.BeforeCompute();
        
        incrementLFO = GetSinusoidalIncrement(frequencyLFO);
        
        for (int i = 0; i < overtoneQty; i++)
        {
            // The partials sit frequency/8 apart rather than at whole multiples: at 440 they are
            // 440, 495, 550 and 605 Hz.
            increments[i] = GetSinusoidalIncrement(frequency * (1 + i / 8d));
        }
    }

    protected override float ComputeSample()
    {
        double timePlayed = timeSincePlay;

        // The quadratic increments add up to exactly 1 over duration, so quadPhase climbs from 0
        // to 1 and (1 - quadPhase) fades the output to silence, where it stays.
        quadIncrement = timePlayed < duration ? GetQuadIncrement(duration, timePlayed) : 0;
        quadPhase += quadIncrement;

        phaseLFO += incrementLFO;

        double output = 0;
        
        for (int i = 0; i < overtoneQty; i++)
        {
            phases[i] += increments[i];
            
            if (phases[i] > TAU)
            {
                // Resetting to 0 instead of subtracting TAU drops the overshoot, which is at most
                // one step.
                phases[i] = 0;
            }
            
            // Overtone i is weighted 1/(i+1), so the lowest one is loudest.
            output += Sin((float)phases[i]) / (i + 1);
        }

        if (timePlayed > duration)
        {
            // From here the base envelope falls to 0 over the release time, and then the sound
            // stops.
            envelopeStage = EnvelopeStage.release;
        }
        
        return gain * (float)((1 - quadPhase) * output);
    }
}

/*
 * Produces a short, falling, ringing tone. Play picks a base frequency from six fixed values, at
 * random or in turn, and sets two decay ramps to 1. ComputeSample recomputes five oscillator steps
 * on every sample from those ramps, so each oscillator's pitch slides down as the ramps fall. It
 * mixes three sines, a triangle that fades with the linear ramp, and a sine whose phase is bent by
 * the fourth oscillator; after duration the base envelope takes over.
 */
using UnityEngine;

public class BlockDestroySynth : Synthesizer
{
    [Header("Subclass Synth settings")]
    public double ratio1 = 1.498;
    public double ratio2 = 1.335;
    public double ratio3 = 1.682;
    
    public float duration = 0.5f;
    
    public bool randomFreq = true;
    
    double frequency;

    double increment1;
    double increment2;
    double increment3;
    double increment4;
    double increment5;

    double phase1;
    double phase2;
    double phase3;
    double phase4;
    double phase5;
    
    double linearIncrement;

    double linearPhase;

    double quadIncrement;

    double quadPhase;
    
    /// <summary>
    /// Index into the frequency table for the non-random mode; it persists between plays.
    /// </summary>
    int currentFreq;

    protected override void Awake()
    {
        base.Awake();
        
        linearPhase = 0;
        quadPhase = 0;
        currentFreq = 0;
    }
    
    public override void Play()
    {
        base.Play();

        float[] freqMap = {220.00f, 246.94f, 277.18f, 329.63f, 369.99f, 440.00f};
        
        if (randomFreq)
        {
            frequency = freqMap[Random.Range(0, freqMap.Length)];
        }

        else
        {
            frequency = freqMap[currentFreq];
            // Cycles through the table: after index 5 it wraps back to 0.
            currentFreq = (currentFreq + 1) % freqMap.Length;
        }
        
        linearPhase = 1;
        quadPhase = 1;
    }

    protected override void BeforeCompute()
    {
        base.BeforeCompute();
        
        // The step that takes linearPhase from 1 to 0 in duration seconds; at 48 kHz and 0.5 s it
        // is 1/24000.
        linearIncrement = GetLinearIncrement(duration);
    }

    protected override float ComputeSample()
    {
        // These use the ramp values from before this sample's update below. They scale each
        // oscillator's pitch, so as quadPhase nears 0 the pitch nears 0.
        increment1 = GetSinusoidalIncrement(frequency * quadPhase);
        increment2 = GetSinusoidalIncrement(frequency * ratio1 * quadPhase);
        increment3 = GetSinusoidalIncrement(frequency * ratio2 * quadPhase);
        increment4 = GetSinusoidalIncrement(frequency * ratio3 * linearPhase);
        increment5 = GetSinusoidalIncrement(frequency * ratio2 * 2 * quadPhase);

        double timePlayed = timeSincePlay;

        quadIncrement = GetQuadIncrement(duration, timePlayed);
        // quadPhase falls from 1 to 0 over duration, steepest at the start. Past duration the
        // increment turns negative, so quadPhase rises again during the release.
        quadPhase -= quadIncrement;

        phase1 += increment1;
        phase2 += increment2;
        phase3 += increment3;
        phase4 += increment4;
        phase5 += increment5;

        // Keeps falling below 0 during the release, so the triangle term changes sign.
        linearPhase -= linearIncrement;

        if (timePlayed > duration)
        {
            envelopeStage = EnvelopeStage.release;
        }

        if (phase1 > TAU)
        {
            phase1 = 0;
        }
        
        if (phase2 > TAU)
        {
            phase2 = 0;
        }
        
        if (phase3 > TAU)
        {
            phase3 = 0;
        }

        if (phase4 > TAU)
        {
            phase4 = 0;
        }

        if (phase5 > TAU)
        {
            phase5 = 0;
        }

        // The last term uses phase5 times the sine of the fourth oscillator as its phase, which
        // gives a phase-modulation effect.
        return gain * (Sin((float)phase1)
        + Sin((float)phase2)
        + Sin((float)phase3)
        + 0.4f * (float)linearPhase * Triangle((float)phase4)
        + 0.4f * Sin((float)phase5 * Sin((float)phase4)));
    }    
}

/*
 * Plays two notes in a row, each a mix of five oscillators at fixed ratios above the current note
 * frequency. The first note sounds steady for note1Duration. The second starts an amplitude LFO
 * whose rate grows from 0 toward frequencyLFO along a quadratic ramp stretched over the second
 * note plus the release time. The base envelope starts its release after both notes.
 */
using UnityEngine;

public class GameoverSynth : Synthesizer
{
    /// <summary>
    /// Matches the five increments and five output terms set in ComputeSample.
    /// </summary>
    private int oscillatorQty = 5;

    [Header("Subclass Synth settings")]

    [Range(0, 20000)]
    public double frequency1 = 220;

    [Range(0, 20000)]
    public double frequency2 = 146.83;

    [Range(0, 50)]
    public double frequencyLFO = 10;

    public double ratio1 = 1.498;
    public double ratio2 = 1.189;
    public double ratio3 = 1.782;
    public double ratio4 = 2;

    public float note1Duration = 0.5f;
    public float note2Duration = 0.5f;

    double quadIncrement;

    double quadPhase;

    double incrementLFO;

    double phaseLFO;

    double[] increments;

    double[] phases;
    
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
        
        quadPhase = 0;
        
        // sin(TAU/4) is 1, so the LFO gain starts the second note at 1 and carries on from the
        // fixed 1 of the first note without a jump.
        phaseLFO = TAU / 4f;
        incrementLFO = 0;
       
        for (int i = 0; i < oscillatorQty; i++)
        {
            phases[i] = 0;
        }
    }
    
    protected override void BeforeCompute()
    {
        base.BeforeCompute();
    }

    protected override float ComputeSample()
    {
        double timePlayed = timeSincePlay;
        double freq;
        float lfo;

        if (timePlayed < note1Duration)
        {
            freq = frequency1;

            quadPhase = 0;

            // During note 1 incrementLFO stays at the 0 that Play set, so phaseLFO holds still.
            lfo = 1;
        }

        else
        {
            freq = frequency2;

            // Time is counted from the start of note 2, and the ramp spans note2Duration plus
            // release, so quadPhase nears 1 about when the envelope reaches 0.
            quadIncrement = GetQuadIncrement(note2Duration + release, timePlayed - note1Duration);
            quadPhase += quadIncrement;

            // The LFO rate scales with quadPhase: at quadPhase 0.5 and frequencyLFO 10, the level
            // wobbles at 5 Hz.
            incrementLFO = GetSinusoidalIncrement(frequencyLFO * quadPhase);

            lfo = 0.5f + 0.5f * Sin((float)phaseLFO);
        }

        // Recomputed on every sample because freq switches from one note to the other.
        increments[0] = GetSinusoidalIncrement(freq);
        increments[1] = GetSinusoidalIncrement(freq * ratio1);
        increments[2] = GetSinusoidalIncrement(freq * ratio2);
        increments[3] = GetSinusoidalIncrement(freq * ratio3);
        increments[4] = GetSinusoidalIncrement(freq * ratio4);

        phaseLFO += incrementLFO;

        for (int i = 0; i < oscillatorQty; i++)
        {
            phases[i] += increments[i];
            
            if (phases[i] > TAU)
            {
                phases[i] = 0;
            }
        }

        if (timePlayed > note1Duration + note2Duration)
        {
            envelopeStage = EnvelopeStage.release;
        }

        if (phaseLFO > TAU)
        {
            phaseLFO = 0;
        }

        return gain * lfo * (
        0.4f * Triangle((float)phases[0])
        + 0.2f * Square((float)phases[1])
        + Sin((float)phases[2])
        + Sin((float)phases[3])
        + Sin((float)phases[4])
        );
    }
}

/*
 * Plays one of two paddle sounds, chosen by mode, from four oscillators. All their frequencies are
 * scaled by a quadratic ramp that rises from 0 to 1 over duration, so the pitch sweeps up from 0
 * Hz. Spawn mode adds a triangle that fades in along a linear ramp, plus a phase-modulated sine.
 * Bounce mode fades the whole mix out as the ramp rises. The base envelope releases after
 * duration.
 */
using UnityEngine;

public class PaddleSynth : Synthesizer
{
    public PaddleSynthMode mode;
    
    int oscillatorQty = 4;
    
    [Header("Subclass Synth settings")]
    [Range(0, 20000)]
    public double frequency = 440;
    
    public double ratio1 = 1.498;
    public double ratio2 = 1.335;
    public double ratio3 = 1.682;
    
    public float duration = 0.5f;
    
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
        
        linearPhase = 0;
        quadPhase = 0;
       
        for (int i = 0; i < oscillatorQty; i++)
        {
            phases[i] = 0;
        }
    }
    
    protected override void BeforeCompute()
    {
        base.BeforeCompute();

        linearIncrement = GetLinearIncrement(duration);
    }

    protected override float ComputeSample()
    {
        
        double timePlayed = timeSincePlay;

        // Scaling by quadPhase makes every oscillator start at 0 Hz right after Play.
        increments[0] = GetSinusoidalIncrement(frequency * quadPhase);
        increments[1] = GetSinusoidalIncrement(frequency * ratio1 * quadPhase);
        increments[2] = GetSinusoidalIncrement(frequency * ratio2 * quadPhase);
        increments[3] = GetSinusoidalIncrement(frequency * ratio3 * quadPhase);

        quadIncrement = GetQuadIncrement(duration, timePlayed);
        // Past duration the quadratic step goes negative, so during the release quadPhase falls
        // back and the pitch drops.
        quadPhase += quadIncrement;

        // Rises from 0 to 1 over duration and keeps rising past 1 during the release.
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

        switch(mode)
        {
            case PaddleSynthMode.spawn:
                return gain * (
                    Sin((float)phases[0])
                    + Sin((float)phases[1])
                    + Sin((float)phases[2])
                    + 0.4f * (float)linearPhase * Triangle((float)phases[3])
                    + 0.4f * Sin((float)phases[1] * Sin((float)phases[3]))
                );

            case PaddleSynthMode.bounce:
                // Loud at first and near silent as quadPhase nears 1, while the pitch climbs.
                return gain * (float)(1 - quadPhase) * (
                    Sin((float)phases[0])
                    + Sin((float)phases[1])
                    + Sin((float)phases[2])
                    + 0.3f * Sin((float)phases[1] * Sin((float)phases[3]))
                );

            // Any other mode value gives silence.
            default:
                return 0;
        }
    }  
}

// A plain stand-in for the Unity engine: audio. The loop renders each frame through the behaviours'
// OnAudioFilterRead (Engine.audio); clips are blank placeholders and filters only keep their cutoff.
namespace UnityEngine
{
    public static class AudioSettings
    {
        public static int outputSampleRate => 48000;
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public void Play() { }
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
    }

    public class AudioHighPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
    }
}

namespace UnityEngine.Audio { }

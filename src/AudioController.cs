/*
 * Gives game code one Play(name) entry point for both recorded clips and synthesizers. Awake
 * creates an AudioSource on this object for each Sound, clones each synth prefab under it, and
 * keys both by name in two maps. Play checks the synth map first and falls back to the sound map,
 * picking a random clip when a Sound has several.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoBehaviour
{
    [Range(0,10)]
    public float masterVolume = 1;
    
    [SerializeField]
    private List <Sound> sounds;
    [SerializeField]
    private List <GameObject> synths;
    
    private Dictionary <string, Sound> soundMap;
    private Dictionary <string, Synthesizer> synthMap;
    
    private void Awake()
    {
        AudioListener.volume = masterVolume;
        
        soundMap = new Dictionary<string, Sound>();
        // Each Sound needs at least one clip, since clips[0] is read, and a unique name, since
        // Dictionary.Add throws on a repeated key.
        foreach (Sound s in sounds)
        {
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.clip = s.clips[0];
            s.source.volume = s.volume;
            s.source.pitch = s.pitch;
            s.source.loop = s.loop;
            soundMap.Add(s.name, s);
        }
        
        synthMap = new Dictionary <string, Synthesizer>();
        foreach (GameObject synthObj in synths)
        {
            GameObject newSynthObj = Instantiate(synthObj);
            newSynthObj.transform.parent = transform;
            // Keyed by the prefab's own name rather than the clone's, so callers use the name as
            // it is set on the prefab.
            synthMap.Add(synthObj.name, newSynthObj.GetComponent <Synthesizer>());
        }
    }
    
    private bool TryGetSound(string name, out Sound sound)
    {
        if(!soundMap.TryGetValue(name, out sound))
        {
            Debug.LogWarning ("Sound '" + name + "' not found");
            return false;
        }
        return true;
    }
    
    private bool TryGetSynth(string name, out Synthesizer synth)
    {
        if (!synthMap.TryGetValue(name, out synth))
        {
            Debug.LogWarning ("Synth '" + name + "' not found");
            return false;
        }
        return true;
    }
    
    public void Play(string name)
    {
        Synthesizer synth;
        // A name found in both maps plays only the synth. A name that is only a sound still logs
        // the synth warning first.
        if (TryGetSynth(name, out synth))
        {
            synth.Play();
            return;
        }
        
        Sound sound;
        if (TryGetSound(name, out sound))
        {
            if (sound.clips.Length == 1)
            {
                sound.source.Play();
                return;
            }
            
            // The int overload of Random.Range excludes its upper bound, so every index from 0 to
            // Length-1 can be chosen.
            AudioClip toPlay = sound.clips[Random.Range(0, sound.clips.Length)];
            sound.source.clip = toPlay;
            sound.source.Play();
        }
    }
}

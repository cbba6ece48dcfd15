/*
 * Holds the inspector settings for one named sound; AudioController reads them in Awake and stores
 * the AudioSource it creates in source.
 */
using UnityEngine;
using UnityEngine.Audio;

[System.Serializable]
public class Sound
{
    public string name;
    
    [Tooltip("If more than one clip is added,one is chosen at random when played")]
    public AudioClip[] clips;
    
    [HideInInspector]
    public AudioSource source;

    [Range(0f, 1f)]
    public float volume = 1;

    [Range(.1f, 3f)]
    public float pitch = 1;

    public bool loop = false;
}

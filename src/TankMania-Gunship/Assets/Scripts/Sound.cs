/*
 * Holds one named clip's playback settings as a serializable class; the Range attributes bound
 * only the Inspector sliders, not values set in code, and source is hidden from the Inspector.
 */
using UnityEngine;
using UnityEngine.Audio;

[System.Serializable]
public class Sound
{
    public string name;
    public AudioClip clip;
    [Range(0f, 1f)] public float volume = 1f;
    [Range(0.1f, 3f)] public float pitch = 1f;
    public bool loop;
    [Range(0f, 1f)] public float spacialBlend;
    public AudioRolloffMode audioRolloffMode;
    public bool bypassEffects;
    public AudioMixerGroup audioMixerGroup;

    [HideInInspector] public AudioSource source;
}

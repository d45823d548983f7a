/*
 * Plays named sounds for the game. Awake merges the six category lists into sounds and gives each
 * entry its own AudioSource on this object, copying its settings; callers then start, stop or
 * re-pitch sounds by name. playingSounds records sounds started through PlaySound, StopSound
 * removes them, and Update drops at most one finished entry per frame. IsPlaying answers from that
 * list, so it can stay true for a frame or more after a sound ends.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

public class AudioController : MonoBehaviour
{
    public EnvironmentSounds environmentSounds;
    public Music music;
    public ObjectSounds objectSounds;
    public ShellSounds shellSounds;
    public TankSounds tankSounds;
    public UISounds uISounds;

    /// <summary>
    /// Filled in Awake by appending the category lists, so any entries set in the Inspector are
    /// kept and come first.
    /// </summary>
    public List<Sound> sounds;

    // Different sound type lists end
    public List<Sound> playingSounds;
    public static AudioController instance;

    private void Awake()
    {
        sounds.AddRange(objectSounds.sounds);
        sounds.AddRange(shellSounds.sounds);
        sounds.AddRange(tankSounds.sounds);
        sounds.AddRange(music.sounds);
        sounds.AddRange(uISounds.sounds);
        sounds.AddRange(environmentSounds.sounds);

        // Each entry gets its own AudioSource, so several sounds can play at once. The Sound's
        // settings are copied once here, so later changes to those fields do not reach the source.
        foreach (Sound sound in sounds)
        {
            sound.source = gameObject.AddComponent<AudioSource>();
            sound.source.clip = sound.clip;

            sound.source.volume = sound.volume;
            sound.source.pitch = sound.pitch;
            sound.source.loop = sound.loop;

            sound.source.spatialBlend = sound.spacialBlend;
            sound.source.rolloffMode = sound.audioRolloffMode;
            sound.source.bypassEffects = sound.bypassEffects;
            sound.source.outputAudioMixerGroup = sound.audioMixerGroup;
        }
    }

    private void Update()
    {
        foreach (Sound sound in playingSounds)
        {
            if (sound.source.isPlaying == false)
            {
                // Changing a list during foreach throws, so the loop breaks right after a removal,
                // and only one finished sound leaves the list per frame.
                playingSounds.Remove(sound);
                break;
            }
        }
    }

    public void PlaySound(string sound, bool randomPitch = true)
    {
        // Unknown names are logged and ignored rather than throwing.
        if (sounds.All(s => s.name != sound))
        {
            Debug.LogWarning("Sound name '" + sound + "' not found when trying to start it");
            return;
        }

        // Every entry with a matching name is played, so sounds that share a name all play
        // together.
        foreach (Sound s in sounds)
        {
            if (s.name == sound)
            {
                s.source.Play();

                if (randomPitch)
                {
                    float defaultPitch = s.pitch;
                    // Offsets the pitch by up to 0.1 either way, so a base pitch of 1 becomes 0.9
                    // to 1.1. Only the AudioSource changes, so the next offset is again taken from
                    // the base value.
                    ChangePitch(sound, defaultPitch + Random.Range(-0.1f, 0.1f));
                    s.pitch = defaultPitch;

                }

                // A sound played twice is added to the list twice.
                playingSounds.Add(s);

                Debug.Log("Played '" + sound + "' successfully");
            }
        }
    }

    public bool IsPlaying(string name)
    {
        // Reads playingSounds, not the AudioSource, so the answer follows PlaySound, StopSound and
        // Update's cleanup.
        if (playingSounds.Where(sound => sound.name == name).ToArray().Length == 0)
            return false;

        return true;
    }

    public void ChangePitch(string name, float pitch)
    {
        if (sounds.All(s => s.name != name))
        {
            Debug.LogWarning("Sound name '" + name + "' not found when trying to change its pitch");
            return;
        }

        foreach (Sound s in sounds)
        {
            if (s.name == name)
            {
                // Only the AudioSource pitch changes; the Sound's own pitch field keeps its base
                // value.
                s.source.pitch = pitch;
            }
        }
    }

    public void StopSound(string sound)
    {
        if (sounds.All(s => s.name != sound))
        {
            Debug.LogWarning("Sound name '" + sound + "' not found when trying to stop it");
            return;
        }

        foreach (Sound s in sounds)
        {
            if (s.name == sound)
            {
                s.source.Stop();
                // Removes one list entry per match; a sound that Update has already cleared only
                // logs a warning.
                if (playingSounds.Contains(s))
                {
                    playingSounds.Remove(s);
                }
                else
                {
                    Debug.LogWarning("Could not find sound '" + sound + "' in list playingSounds to remove");
                }

                Debug.Log("Stopped '" + sound + "' successfully");
            }
        }
    }
}

[System.Serializable]
public class ObjectSounds
{
    public List<Sound> sounds;
}

[System.Serializable]
public class ShellSounds
{
    public List<Sound> sounds;
}

[System.Serializable]
public class TankSounds
{
    public List<Sound> sounds;
}

[System.Serializable]
public class Music
{
    public List<Sound> sounds;
}

[System.Serializable]
public class UISounds
{
    public List<Sound> sounds;
}

[System.Serializable]
public class EnvironmentSounds
{
    public List<Sound> sounds;
}

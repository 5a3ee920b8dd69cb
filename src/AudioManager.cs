using System;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Driver of the volume for the game and holds all clips.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager instance; // Singleton instance of AudioManager

    [HideInInspector] public float masterVolume; // 0-1
    [HideInInspector] public float musicVolume; // 0-1
    [HideInInspector] public float sfxVolume; // 0-1

    [SerializeField] private AudioMixer mixer; // Mixer groups for channels
    [SerializeField] private Sound[] music; // Soundtracks
    [SerializeField] private Sound[] sounds; // Sounds effects

    [SerializeField] private AudioSource musicAudioSource; // Source to play music
    [SerializeField] private AudioSource[] sfxAudioSources; // Sources to play sound effects

    /// <summary>
    /// Set up the Singalton.
    /// </summary>
    private void Awake()
    {
        // The first instance to wake survives scene loads; any later copy destroys itself, so the
        // fields of the first one are kept.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public float GetMasterVolume()
    {
        return masterVolume;
    }

    public float GetMusicVolume()
    {
        return musicVolume;
    }

    public float GetSFXVolume()
    {
        return sfxVolume;
    }

    public void Start()
    {
        // Every scene load that reaches this instance's Start begins at half volume on all three
        // channels.
        SetVolume(0.5f, 0.5f, 0.5f);
    }
    /// <summary>
    /// Set the volume of the game. A=0-1 arg 0=-80dB 1=0dB.
    /// </summary>
    /// <param name="newMasterVolume"></param>
    /// <param name="newMusicVolume"></param>
    /// <param name="newSFXVolume"></param>
    public void SetVolume(float newMasterVolume, float newMusicVolume, float newSFXVolume)
    {
        masterVolume = newMasterVolume;
        musicVolume = newMusicVolume;
        sfxVolume = newSFXVolume;
        // Converts the 0-1 linear value to decibels: 0.5 gives about -6 dB and 1 gives 0 dB.
        // Values at or below 0.0001 give the -80 dB floor.
        mixer.SetFloat("MasterVolume", Mathf.Log10(Mathf.Max(masterVolume, 0.0001f)) * 20);
        mixer.SetFloat("MusicVolume", Mathf.Log10(Mathf.Max(musicVolume, 0.0001f)) * 20);
        mixer.SetFloat("SFXVolume", Mathf.Log10(Mathf.Max(sfxVolume, 0.0001f)) * 20);
    }

    public void PlayMusic(string name)
    {
        // Find song being asked for
        Sound song = Array.Find(music, x => x.name == name);

        // If the song does not exist error
        if (song == null)
        {
            Debug.LogError("--== Song Not Found ==--");
            return;
        }

        // Set up the song in the music source
        musicAudioSource.clip = song.clip;
        // Replaces whatever track is playing; only one music source exists.
        musicAudioSource.Play();
    }

    public void PlaySFX(string name)
    {

        // Find sound being asked for
        Sound sfx = Array.Find(sounds, x => x.name == name);

        // If sound does not exist error
        if (sfx == null)
        {
            Debug.LogError("--== Sound Effect Not Found ==--");
            return;
        }

        // Iterate through all available SFX sources
        foreach (AudioSource source in sfxAudioSources)
        {
            // If the source is not playing
            if (!source.isPlaying)
            {
                // Add sfx to source and play it
                source.clip = sfx.clip;
                source.Play();
                return;
            }
        }
    }
}

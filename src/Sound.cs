using UnityEngine;

/// <summary>
/// Simple class for storing information about a piece of audio.
/// </summary>
[System.Serializable]
public class Sound
{
    /// <summary>
    /// Key used by AudioManager's name lookups, so it must match the strings passed to PlayMusic
    /// and PlaySFX.
    /// </summary>
    public string name;
    public AudioClip clip;
}

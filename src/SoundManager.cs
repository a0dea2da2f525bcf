/*
 * Owns two AudioSources added in Awake, one for one-shot sounds and one for music, so Awake must
 * run before any other method. Volumes start at 1 and are read from and written to PlayerPrefs
 * only through InitVolume and SaveVolume. Music runs as a coroutine that loops through a clip
 * list.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays button and battle sounds and the background music, at volumes kept in PlayerPrefs.
/// </summary>
public class SoundManager : MonoSingleton<SoundManager>
{
    private const string KEY_SoundVolume = "SoundVolume";
    private const string KEY_MusicVolume = "MusicVolume";

    private AudioSource soundSource;
    private AudioSource musicSource;
    private AudioClip[] musics;
    private int musicIndex;

    public float SoundVolume { get; private set; } = 1;
    public float MusicVolume { get; private set; } = 1;

    private void Awake()
    {
        soundSource = gameObject.AddComponent<AudioSource>();
        musicSource = gameObject.AddComponent<AudioSource>();
    }

    public void InitVolume()
    {
        // A key that was never saved reads as full volume, 1.
        SoundVolume = PlayerPrefs.GetFloat(KEY_SoundVolume, 1);
        MusicVolume = PlayerPrefs.GetFloat(KEY_MusicVolume, 1);
        soundSource.volume = SoundVolume;
        musicSource.volume = MusicVolume;
    }

    public void UpdateSoundVolume(float volume)
    {
        // Volumes are clamped to 0–1. They stay unsaved until SaveVolume is called.
        SoundVolume = Mathf.Clamp01(volume);
        soundSource.volume = SoundVolume;
    }

    public void UpdateMusicVolume(float volume)
    {
        MusicVolume = Mathf.Clamp01(volume);
        musicSource.volume = MusicVolume;
    }

    public void SaveVolume()
    {
        PlayerPrefs.SetFloat(KEY_SoundVolume, SoundVolume);
        PlayerPrefs.SetFloat(KEY_MusicVolume, MusicVolume);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Plays the clip named soundName from GameSettings.AudioFilePath once.
    /// </summary>
    public void PlaySound(string soundName)
    {
        // The clip is loaded on every call. A missing clip plays nothing.
        AudioClip clip = Resources.Load<AudioClip>(ScriptableSingleton<GameSettings>.Instance.AudioFilePath + soundName);
        if (clip != null)
        {
            soundSource.PlayOneShot(clip, SoundVolume);
        }
    }

    /// <summary>
    /// Plays the clips one after another, starting again after the last.
    /// </summary>
    public void PlayMusics(AudioClip[] clips)
    {
        musics = clips;
        musicIndex = 0;
        // This stops any earlier playlist loop, so only one drives musicSource.
        StopAllCoroutines();
        StartCoroutine(IE_PlayMusics());
    }

    private IEnumerator IE_PlayMusics()
    {
        while (musics != null && musics.Length > 0)
        {
            // The index wraps, so with 3 clips, index 3 plays clip 0 again. A null or empty list
            // ends the loop.
            musicSource.clip = musics[musicIndex % musics.Length];
            musicSource.Play();
            musicIndex++;
            while (musicSource.isPlaying)
            {
                yield return null;
            }
        }
    }
}

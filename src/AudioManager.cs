using UnityEngine;

/// <summary>
/// Plays music and sounds on AudioSources of its own, with the volumes and mute flags kept in
/// AudioPreferences; volumes start at full.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
    AudioPreferences    _preferences = new AudioPreferences() { MusicVolume = 1.0f, SoundVolume = 1.0f };
    AudioSource         _musicSource;
    AudioSource         _soundSource;

    public bool MuteMusic
    {
        get { return _preferences.MuteMusic; }
        set
        {
            _preferences.MuteMusic = value;
            _musicSource.mute = value;
        }
    }

    public bool MuteSound
    {
        get { return _preferences.MuteSound; }
        set
        {
            _preferences.MuteSound = value;
            _soundSource.mute = value;
        }
    }

    void Awake()
    {
        _musicSource = gameObject.AddComponent<AudioSource>();
        _soundSource = gameObject.AddComponent<AudioSource>();
    }

    public void PlayMusic(AudioClip clip, bool loop)
    {
        _musicSource.clip = clip;
        _musicSource.loop = loop;
        _musicSource.volume = _preferences.MusicVolume;
        _musicSource.Play();
    }

    public void StopMusic()
    {
        _musicSource.Stop();
    }

    /// <summary>
    /// A looping sound replaces the one looping before; other sounds play once over it.
    /// </summary>
    public void PlaySound(AudioClip clip, bool loop)
    {
        _soundSource.volume = _preferences.SoundVolume;
        if (loop)
        {
            _soundSource.clip = clip;
            _soundSource.loop = true;
            _soundSource.Play();
        }
        else
        {
            _soundSource.PlayOneShot(clip, 1.0f);
        }
    }
}

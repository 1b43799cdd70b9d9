/*
 * Plays sound effects, music and two looping alarms through four AudioSources. Init must run
 * before any Play call, because every call looks its clip up in the dictionary that Init fills.
 * Setting one of the isFading flags makes Update fade that source out to silence and stop it;
 * every Play or Stop call clears the flag and cancels the fade.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the sound effects, the music and the two alarms. The sound and music switches are kept
/// in PlayerPrefs as "sound_enabled" and "music_enabled".
/// </summary>
public class Sound : MonoBehaviour
{
    private const float FADE_SPEED = 1f;

    [SerializeField]
    private AudioSource _sfxSource;
    [SerializeField]
    private AudioSource _musicSource;
    [SerializeField]
    private AudioSource _hpAlarmSource;
    [SerializeField]
    private AudioSource _ammoAlarmSource;

    /// <summary>
    /// The clips are filled by Init. A lookup before Init throws KeyNotFoundException.
    /// </summary>
    private Dictionary<TapSfxType, AudioClip> _clips = new Dictionary<TapSfxType, AudioClip>();

    public bool isFadingMusic { get; set; }
    public bool isFadingHPAlarm { get; set; }
    public bool isFadingAmmoAlarm { get; set; }

    /// <summary>
    /// Loads a clip for every sound type and applies the saved switches.
    /// </summary>
    public void Init()
    {
        foreach (TapSfxType type in System.Enum.GetValues(typeof(TapSfxType)))
        {
            // The resource path is "Sounds/" plus the enum name, as "Sounds/Win". A missing
            // resource loads as null.
            _clips[type] = Resources.Load<AudioClip>("Sounds/" + type);
        }
        _hpAlarmSource.clip = _clips[TapSfxType.BaseLowhp];
        _ammoAlarmSource.clip = _clips[TapSfxType.Timer];
        // Music and both alarms loop; effects play as one-shots on the sfx source.
        _hpAlarmSource.loop = _ammoAlarmSource.loop = _musicSource.loop = true;

        // An unsaved switch defaults to 1, so a new player has both on. The switch methods also
        // write the value back.
        switchSound(PlayerPrefs.GetInt("sound_enabled", 1) == 1);
        switchMusic(PlayerPrefs.GetInt("music_enabled", 1) == 1);
    }

    public void PlaySound(TapSfxType type, float pitch = 1f)
    {
        // The pitch stays on the shared source until the next PlaySound call.
        _sfxSource.pitch = pitch;
        _sfxSource.PlayOneShot(_clips[type]);
    }

    public void PlayMenuMusic()
    {
        PlayMusic(TapSfxType.MusicMenu);
    }

    /// <summary>
    /// Starts the combat music; with restart it starts over even when it is already playing.
    /// </summary>
    public void PlayCombatMusic(bool restart = false)
    {
        // Without restart, the combat clip already playing is left alone; any other clip, or a
        // stopped source, starts over.
        if (!restart && _musicSource.isPlaying && _musicSource.clip == _clips[TapSfxType.MusicCombat])
        {
            return;
        }
        PlayMusic(TapSfxType.MusicCombat);
    }

    public void PlayWinMusic()
    {
        StopMusic();
        PlaySound(TapSfxType.Win);
    }

    public void PlayLooseMusic()
    {
        StopMusic();
        PlaySound(TapSfxType.Lose);
    }

    public void StopMusic()
    {
        isFadingMusic = false;
        _musicSource.Stop();
    }

    public void PlayHpAlarm()
    {
        isFadingHPAlarm = false;
        // Restoring the volume to 1 undoes a fade that was only partly done.
        _hpAlarmSource.volume = 1f;
        if (!_hpAlarmSource.isPlaying)
        {
            _hpAlarmSource.Play();
        }
    }

    public void StopHpAlarm()
    {
        isFadingHPAlarm = false;
        _hpAlarmSource.Stop();
    }

    public void PlayAmmoAlarm()
    {
        isFadingAmmoAlarm = false;
        _ammoAlarmSource.volume = 1f;
        if (!_ammoAlarmSource.isPlaying)
        {
            _ammoAlarmSource.Play();
        }
    }

    public void StopAmmoAlarm()
    {
        isFadingAmmoAlarm = false;
        _ammoAlarmSource.Stop();
    }

    public void switchSound(bool isOn)
    {
        PlayerPrefs.SetInt("sound_enabled", isOn ? 1 : 0);
        // The sound switch mutes the effects and both alarms; music has its own switch.
        _sfxSource.mute = _hpAlarmSource.mute = _ammoAlarmSource.mute = !isOn;
    }

    public void switchMusic(bool isOn)
    {
        PlayerPrefs.SetInt("music_enabled", isOn ? 1 : 0);
        _musicSource.mute = !isOn;
    }

    private void PlayMusic(TapSfxType type)
    {
        isFadingMusic = false;
        // The volume reset undoes any earlier fade.
        _musicSource.volume = 1f;
        _musicSource.clip = _clips[type];
        _musicSource.Play();
    }

    /// <summary>
    /// A fading source loses its volume over a second, then stops.
    /// </summary>
    private void Update()
    {
        isFadingMusic = Fade(_musicSource, isFadingMusic);
        isFadingHPAlarm = Fade(_hpAlarmSource, isFadingHPAlarm);
        isFadingAmmoAlarm = Fade(_ammoAlarmSource, isFadingAmmoAlarm);
    }

    private bool Fade(AudioSource source, bool isFading)
    {
        if (!isFading)
        {
            return false;
        }
        // At FADE_SPEED 1, a source at volume 1 goes silent in one second: at 0.02 s per frame it
        // drops to 0.98 after one frame. A source at 0.5 takes half a second.
        source.volume = Mathf.MoveTowards(source.volume, 0f, FADE_SPEED * Time.deltaTime);
        if (source.volume > 0f)
        {
            return true;
        }
        // At zero the source stops and its volume returns to 1 for the next play. Returning false
        // clears the fading flag.
        source.Stop();
        source.volume = 1f;
        return false;
    }
}

/*
 * The player's options persist in PlayerPrefs and are read in Awake, where they default to on.
 * Sounds go through PlaySound, whose shorter overloads supply volume 1 and no looping. Only
 * looping sounds are kept by name so they can be stopped, and every played name goes into the
 * history behind LastSound and PlayedSounds. Music has a single slot: switching tracks stops the
 * old event, and the music option decides whether the track plays without forgetting which track
 * it is.
 */
using System.Collections;
using System.Collections.Generic;
using FMODAudio;
using UnityEngine;

// The game's sounds and music by name, played as events of the audio SDK (event:/<name>). The
// manager keeps the looping sounds until they are stopped, the current music and the player's
// options.
public class GameAudioManager : Manager<GameAudioManager>
{
    const string SoundsKey = "SoundsEnabled";
    const string MusicsKey = "MusicsEnabled";
    const string EventPrefix = "event:/";

    public string ingameMusic = "music_ingame";
    public string offgameMusic = "music_menu";
    public string[] exultSounds = { "crowd_exult_1", "crowd_exult_2" };

    /// <summary>
    /// Only looping sounds are tracked, so one-shot sounds cannot be stopped, and IsPlaying is true
    /// only for a looping sound kept here.
    /// </summary>
    readonly Dictionary<string, AudioEvent> looping = new Dictionary<string, AudioEvent>();
    AudioEvent music;
    /// <summary>
    /// Names of played sounds, oldest first, limited to the 256 most recent.
    /// </summary>
    readonly List<string> played = new List<string>();

    public bool SoundsEnabled { get; private set; } = true;
    public bool MusicsEnabled { get; private set; } = true;
    public string CurrentMusic { get; private set; }
    public string LastSound { get { return played.Count > 0 ? played[played.Count - 1] : null; } }
    public IList<string> PlayedSounds { get { return played; } }

    protected override void Awake()
    {
        base.Awake();
        SoundsEnabled = PlayerPrefs.GetInt(SoundsKey, 1) == 1;
        MusicsEnabled = PlayerPrefs.GetInt(MusicsKey, 1) == 1;
    }

    public bool IsPlaying(string name)
    {
        return looping.ContainsKey(name);
    }

    public void PlaySound(string name)
    {
        PlaySound(name, 1f, false, false);
    }

    public void PlaySound(string name, bool loop)
    {
        PlaySound(name, 1f, loop, false);
    }

    public void PlaySound(string name, float volume)
    {
        PlaySound(name, volume, false, false);
    }

    public void PlaySound(string name, float volume, bool loop)
    {
        PlaySound(name, volume, loop, false);
    }

    // restart plays a looping sound from its start even when it already plays.
    public void PlaySound(string name, float volume, bool loop, bool restart)
    {
        if (!SoundsEnabled || string.IsNullOrEmpty(name))
            return;
        AudioEvent sound;
        // A looping sound that is already kept is left alone unless restart is set, and in that
        // case it is neither played again nor recorded.
        if (loop && looping.TryGetValue(name, out sound))
        {
            if (!restart)
                return;
            sound.Stop();
        }
        sound = new AudioEvent(EventPrefix + name) { Volume = volume };
        sound.Play();
        if (loop)
            looping[name] = sound;
        played.Add(name);
        // The 257th entry pushes out the oldest one, so the history stays at 256 names.
        if (played.Count > 256)
            played.RemoveAt(0);
    }

    public void StopSound(string name)
    {
        AudioEvent sound;
        if (looping.TryGetValue(name, out sound))
        {
            sound.Stop();
            looping.Remove(name);
        }
    }

    void StopAllLooping()
    {
        foreach (AudioEvent sound in looping.Values)
            sound.Stop();
        looping.Clear();
    }

    public void PlaySoundDelayed(string name, float delay)
    {
        StartCoroutine(PlayLater(name, delay));
    }

    /// <summary>
    /// The sounds option is checked when the delay ends, so disabling sounds in the meantime
    /// cancels the sound.
    /// </summary>
    IEnumerator PlayLater(string name, float delay)
    {
        yield return new WaitForSeconds(delay);
        PlaySound(name);
    }

    public void Play3DSound(AudioSource source, AudioClip clip)
    {
        // Plays through the given Unity AudioSource rather than an audio SDK event, and only the
        // sounds option gates it.
        if (!SoundsEnabled || source == null)
            return;
        source.clip = clip;
        source.Play();
    }

    public void PlayExultSound()
    {
        PlayExultSound(false);
    }

    public void PlayExultSound(bool big)
    {
        // With big set, the second exult sound plays when there are at least two, otherwise the
        // first; an empty list falls back to crowd_exult.
        PlaySound(exultSounds.Length > 0 ? exultSounds[big && exultSounds.Length > 1 ? 1 : 0] : "crowd_exult");
    }

    public void PlayExultSoundBad()
    {
        PlaySound("crowd_disappointed");
    }

    public void PlayGoalPostExultSoundFK()
    {
        PlaySound("goal_post");
        PlaySound("crowd_exult_post");
    }

    public void PlayGoalPostUuuhSoundFK()
    {
        PlaySound("goal_post");
        PlaySound("crowd_uuuh");
    }

    public void PlayGoalPostExultSoundSR(Vector3 position, bool exult)
    {
        PlaySound("goal_post");
        if (exult)
            PlaySound("crowd_exult_post");
    }

    public void PlayIngameMusic()
    {
        PlayMusic(ingameMusic);
    }

    public void PlayOffgameMusic()
    {
        PlayMusic(offgameMusic);
    }

    void PlayMusic(string name)
    {
        // The track is remembered and its event created even with music off, so EnableMusics can
        // start it later.
        CurrentMusic = name;
        if (music != null)
        {
            // Asking for the track that is already playing keeps it running instead of restarting
            // it.
            if (music.Path == EventPrefix + name && music.IsPlaying)
                return;
            music.Stop();
        }
        music = new AudioEvent(EventPrefix + name);
        if (MusicsEnabled)
            music.Play();
    }

    public void EnableSounds()
    {
        // Looping sounds stopped by DisableSounds do not resume.
        SoundsEnabled = true;
        PlayerPrefs.SetInt(SoundsKey, 1);
    }

    public void DisableSounds()
    {
        SoundsEnabled = false;
        // Stopping and clearing the loops makes IsPlaying false for all of them afterwards.
        StopAllLooping();
        PlayerPrefs.SetInt(SoundsKey, 0);
    }

    public void EnableMusics()
    {
        MusicsEnabled = true;
        PlayerPrefs.SetInt(MusicsKey, 1);
        if (music != null && !music.IsPlaying)
            music.Play();
    }

    public void DisableMusics()
    {
        MusicsEnabled = false;
        PlayerPrefs.SetInt(MusicsKey, 0);
        // The music event is stopped but kept, so EnableMusics replays the same track.
        if (music != null)
            music.Stop();
    }
}

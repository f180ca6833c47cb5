using System.Collections.Generic;
using UnityEngine;
using FMOD.Studio;
using FMODUnity;

/// <summary>
/// Plays the game's FMOD events. Sounds are fire-and-forget, music is kept by its event path.
/// Made on first access, on its own object that survives scene loads.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static readonly string MASTER_BUS_PATH = "bus:/";
    private static readonly string SOUND_BUS_PATH = "bus:/Sound";
    private static readonly string MUSIC_BUS_PATH = "bus:/Music";

    private static AudioManager _instance;
    public static AudioManager instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("AudioManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<AudioManager>();
            }
            return _instance;
        }
    }

    private List<EventInstance> _sounds = new List<EventInstance>();
    private Dictionary<string, EventInstance> _music = new Dictionary<string, EventInstance>();

    /// <summary>
    /// Paths of the music (and snapshots) started through playMusic and not stopped yet.
    /// </summary>
    public IEnumerable<string> playingMusic
    {
        get { return _music.Keys; }
    }

    // Volumes are kept by the buses themselves, 0 to 1.
    public float masterVolume
    {
        get { return getBusVolume(MASTER_BUS_PATH); }
        set { RuntimeManager.GetBus(MASTER_BUS_PATH).setVolume(value); }
    }

    public float soundVolume
    {
        get { return getBusVolume(SOUND_BUS_PATH); }
        set { RuntimeManager.GetBus(SOUND_BUS_PATH).setVolume(value); }
    }

    public float musicVolume
    {
        get { return getBusVolume(MUSIC_BUS_PATH); }
        set { RuntimeManager.GetBus(MUSIC_BUS_PATH).setVolume(value); }
    }

    private float getBusVolume(string path_)
    {
        float volume, finalVolume;
        RuntimeManager.GetBus(path_).getVolume(out volume, out finalVolume);
        return volume;
    }

    public EventInstance playSound(string eventPath_)
    {
        return playSound(eventPath_, Vector3.zero);
    }

    /// <summary>
    /// Returns the started instance, so callers can set parameters or stop it. Many paths are
    /// serialized strings that may be left empty; those give null and play nothing.
    /// </summary>
    public EventInstance playSound(string eventPath_, Vector3 position_)
    {
        if (string.IsNullOrEmpty(eventPath_))
        {
            return null;
        }
        // Sounds that have finished are let go here.
        _sounds.RemoveAll(isStopped);
        EventInstance sound = RuntimeManager.CreateInstance(eventPath_);
        sound.set3DAttributes(position_.To3DAttributes());
        sound.start();
        _sounds.Add(sound);
        return sound;
    }

    private static bool isStopped(EventInstance sound_)
    {
        PLAYBACK_STATE state;
        sound_.getPlaybackState(out state);
        if (state == PLAYBACK_STATE.STOPPED)
        {
            sound_.release();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Starts the music unless that path is already playing; other music keeps playing.
    /// </summary>
    public void playMusic(string eventPath_)
    {
        // Menu music is "" when none is set.
        if (string.IsNullOrEmpty(eventPath_) || _music.ContainsKey(eventPath_))
        {
            return;
        }
        EventInstance music = RuntimeManager.CreateInstance(eventPath_);
        music.start();
        _music.Add(eventPath_, music);
    }

    public void stopMusic(string eventPath_, STOP_MODE mode_)
    {
        EventInstance music;
        if (eventPath_ != null && _music.TryGetValue(eventPath_, out music))
        {
            music.stop(mode_);
            music.release();
            _music.Remove(eventPath_);
        }
    }

    public void stopAllMusic()
    {
        stopAllMusic(STOP_MODE.IMMEDIATE);
    }

    public void stopAllMusic(STOP_MODE mode_)
    {
        foreach (EventInstance music in _music.Values)
        {
            music.stop(mode_);
            music.release();
        }
        _music.Clear();
    }

    /// <summary>
    /// Stops every sound still playing, the level's ambience among them, and all music.
    /// </summary>
    public void stopAllSound()
    {
        foreach (EventInstance sound in _sounds)
        {
            sound.stop(STOP_MODE.IMMEDIATE);
            sound.release();
        }
        _sounds.Clear();
        stopAllMusic();
    }
}

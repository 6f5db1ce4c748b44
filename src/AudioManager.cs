using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton to control all game audio.
/// </summary>
public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Static instance of the singleton.
    /// </summary>
    private static AudioManager _instance = null;

    /// <summary>
    /// All the audio sources limit.
    /// </summary>
    private const int _audioSources = 6;

    /// <summary>
    /// Static global AudioManager instance which ensures that only one instance is always available
    /// </summary>
    public static AudioManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AudioManager>();

                // When duplicates exist, the first one found is kept and an error is logged. The
                // duplicates are not removed here.
                if (FindObjectsOfType<AudioManager>().Length > 1)
                {
                    Debug.LogError("[Singleton] Something went really wrong  - there should never be more than 1 singleton! Reopening the scene might fix it.");
                    return _instance;
                }

                if (_instance == null)
                {
                    // This needs a prefab named AudioManager under a Resources folder. Without it,
                    // singleton is null and the next line throws.
                    GameObject singleton = Instantiate(Resources.Load("AudioManager"), Vector3.zero, Quaternion.identity) as GameObject; // --> if you have your instance somewhere in a prefab.
                    _instance = singleton.GetComponent<AudioManager>();

                    // Override singleton object name
                    singleton.name = "[singleton] Audio Manager";

                    DontDestroyOnLoad(singleton);

                    Debug.Log("[Singleton] An instance of " + typeof(AudioManager) +
                        " is needed in the scene, so '" + singleton +
                        "' was created with DontDestroyOnLoad.");
                }
                else
                {
                    Debug.Log("[Singleton] Using instance already created: " +
                        _instance.gameObject.name);
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// List of all the audio clips.
    /// </summary>
    public AudioClip PlayerShot, EnemyShot, Impressive, DeathStarInRange1m, DeathStarInRange, GreatShotKid, NoOneToStopUsNow, BigExplosion;

    /// <summary>
    /// Current sfx audio source index.
    /// </summary>
    private int _sfxSourceIndex = 0;

    /// <summary>
    /// The volume.
    /// </summary>
    private float _volume = .8f;

    /// <summary>
    /// List of all the audio sources.
    /// </summary>
    private readonly List<AudioSource> _sourceList = new List<AudioSource>();

    /// <summary>
    /// Dictionary of all the audio clips.
    /// </summary>
    private readonly Dictionary<AudioClips, AudioClip> _audioLookup = new Dictionary<AudioClips, AudioClip>();

    /// <summary>
    /// The _nextSource which alwas refers to the next AudioSource free in the sfx audio source list.
    /// </summary>
    private AudioSource _nextSource
    {
        get
        {
            // Sources are used round-robin over 6 slots. A seventh sound in a row reuses the first
            // source and cuts off its clip.
            AudioSource source = _sourceList[_sfxSourceIndex++]; // get counter

            _sfxSourceIndex %= _audioSources; // reset

            return source;
        }
    }

    /// <summary>
    /// Awake method.
    /// </summary>
    private void Awake()
    {
        // Reading Instance here can pick up this very object through FindObjectOfType. Destroy is
        // deferred, so the setup below still runs on a duplicate.
        if (Instance == this)
        {
            // make non-removable
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // destroy the duplicate instance
            Destroy(gameObject);
        }

        // Init all the default audio sources
        for (int i = 0; i < _audioSources; i++)
        {
            // Create the sound source holder and add the audio source component("SFX_Source")
            GameObject go = new GameObject(string.Format("AudioSource_{0}", i));
            AudioSource audioSource = go.AddComponent<AudioSource>();

            // Override default values
            audioSource.playOnAwake = false;
            audioSource.loop = false;
            audioSource.volume = _volume;
            // A spatial blend of 0 makes the sound fully 2D, so its position has no effect.
            audioSource.spatialBlend = 0;

            // Add to managed pool
            _sourceList.Add(audioSource);

            // Add to list manager element for recycling
            go.gameObject.transform.SetParent(gameObject.transform);

            // Reset local position
            go.transform.localPosition = transform.position;
        }

        // Add all the audio clips to the dictionary
        _audioLookup.Add(AudioClips.PlayerShot, PlayerShot);
        _audioLookup.Add(AudioClips.EnemyShot, EnemyShot);
        _audioLookup.Add(AudioClips.Impressive, Impressive);
        _audioLookup.Add(AudioClips.DeathStarInRange1m, DeathStarInRange1m);
        _audioLookup.Add(AudioClips.DeathStarInRange, DeathStarInRange);
        _audioLookup.Add(AudioClips.GreatShotKid, GreatShotKid);
        _audioLookup.Add(AudioClips.NoOneToStopUsNow, NoOneToStopUsNow);
        _audioLookup.Add(AudioClips.BigExplosion, BigExplosion);
    }

    /// <summary>
    /// List of all of the AudioClips.
    /// </summary>
    public enum AudioClips
    {
        PlayerShot,
        EnemyShot,
        Impressive,
        DeathStarInRange1m,
        DeathStarInRange,
        GreatShotKid,
        NoOneToStopUsNow,
        BigExplosion,
    }

    /// <summary>
    /// Plays audio clip at requested enum of type AudioClip.
    /// </summary>
    /// <param name="clip"></param>
    public void PlayAudioClip(AudioClips clip)
    {
        // The indexer throws if Awake has not filled the dictionary. A null clip only logs a
        // warning.
        AudioClip c = _audioLookup[clip];

        if (c == null)
        {
            Debug.LogWarning(string.Format("[AudioManager] There's no audio clip matching this enum type: {0}", clip));
            return;
        }

        // Finds the next audio source and plays the requested clip
        AudioSource next = _nextSource;
        next.clip = c;

        next.Play();
    }

    /// <summary>
    /// Gets global volume.
    /// </summary>
    public float GetVolume()
    {
        return _volume;
    }

    /// <summary>
    /// Sets global volume.
    /// </summary>
    public void SetVolume(float v)
    {
        // The volume is clamped to 0 to 1 both for the stored value and for each source.
        _volume = Mathf.Clamp01(v);

        foreach (AudioSource source in _sourceList)
        {
            source.volume = Mathf.Clamp01(v);
        }
    }

    /// <summary>
    /// Get the currently active SFX sources count.
    /// </summary>
    private int GetActiveSFXSourcesCount()
    {
        return _sourceList.Count(source => source.isPlaying); // I feel so C# :)
    }

    // gets the first available source to use for playing
    private AudioSource GetAvailableSource()
    {
        return _sourceList.FirstOrDefault(source => !source.isPlaying); // yeah yeah c#
    }
}

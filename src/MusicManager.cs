/*
 * Plays background music from one shared instance that survives scene loads. Instance returns an
 * existing manager or spawns one from the MusicManager resource prefab. StartNewMusicLoop replaces
 * any running loop with one that plays track 0 once, then random tracks with pauses between them.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MusicManager : MonoBehaviour {

    private static MusicManager _instance = null;

    public static MusicManager Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<MusicManager>();

                if (_instance == null) {
                    GameObject container = Instantiate(Resources.Load("MusicManager"), Vector3.zero, Quaternion.identity) as GameObject;
                    container.name = "[singleton] Music Manager";

                    _instance = container.GetComponent<MusicManager>();

                    DontDestroyOnLoad(container);

                    Debug.Log(string.Format("[Singleton] An instance of '{0}' was created as '{1}'.", typeof(MusicManager), container.name));
                }
            }

            return _instance;
        }
    }

    public AudioClip[] Tracks;
    private AudioSource _as;
    private Coroutine _autoPlayRoutine;

    private void Awake() {
        if (_as == null) {
            _as = GetComponent<AudioSource>();
        }

        // With no tracks there is nothing to play, so the object is turned off instead.
        if (Tracks.Length <= 0) {
            Debug.LogWarning("[MusicManager] No tracks in the music manager! Deactivating this game object to save resources.");
            gameObject.SetActive(false);
        }

    }

    private void Start() {
        PlayIndex(0);
    }

    private void PlayIndex (int i) {
        if (i < 0 || i >= Tracks.Length) {
            Debug.LogWarning(string.Format("[MusicManager] Selected play index was out of bounds! Index: {0}, Min: {1}, Max: {2}", i, 0, Tracks.Length - 1));
            return;
        }

        _as.clip = Tracks[i];
        _as.Play();
    }

    public void StartNewMusicLoop() {
        if (_autoPlayRoutine != null) {
            // Stopping the old coroutine keeps two loops from swapping clips on the same
            // AudioSource.
            StopCoroutine(_autoPlayRoutine);
        }
        _autoPlayRoutine = StartCoroutine(AutoPlay());
    }

    public void PlayIntroSoundtrack() {
        PlayIndex(0);
    }

    private void PlayRandomTrack() {
        // Int Range excludes its upper bound, so the index is always valid; track 0 can be picked
        // again.
        int randomIndex = UnityEngine.Random.Range(0, Tracks.Length);
        PlayIndex(randomIndex);
    }

    private IEnumerator AutoPlay() {
        PlayIntroSoundtrack();
        // Waits the clip's length plus half a second, then stops it before the next pick.
        yield return new WaitForSeconds(_as.clip.length + 0.5f);

        _as.Stop();

        while (true) {


            // The clip was just stopped, so this adds a two second gap before each random track.
            if (!_as.isPlaying) {
                yield return new WaitForSeconds(2f);
            }

            PlayRandomTrack();
            yield return new WaitForSeconds(_as.clip.length + 0.5f);

            _as.Stop();
        }

    }


}

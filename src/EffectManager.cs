using System.Linq;
using System.Collections;
using UnityEngine;

/// <summary>
/// Singleton to control all effects.
/// </summary>
public class EffectManager : MonoBehaviour
{
    /// <summary>
    /// The trigger of the explosion effect.
    /// </summary>
    private const string _explosionEffectTrigger = "Play";

    /// <summary>
    /// The duration of the explosion.
    /// </summary>
    private const float _explosionDuration = .85f;

    /// <summary>
    /// The size of the explosion pool.
    /// </summary>
    private const int _explosionPoolSize = 32;

    /// <summary>
    /// Static instance of the sington.
    /// </summary>
    private static EffectManager _instance = null;

    /// <summary>
    /// The Animator asset of the explosion effect.
    /// </summary>
    public Animator Explosion;

    /// <summary>
    /// The explosion effect pool.
    /// </summary>
    private readonly System.Collections.Generic.List<Animator> _explosionList = new System.Collections.Generic.List<Animator>();

    /// <summary>
    /// Static global EffectManager instance which ensures that only one instance is always available
    /// </summary>
    public static EffectManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<EffectManager>();

                if (_instance == null)
                {
                    // This needs a prefab named EffectManager under a Resources folder.
                    GameObject singleton = Instantiate(Resources.Load("EffectManager"), Vector3.zero, Quaternion.identity) as GameObject; // --> if you have your instance somewhere in a prefab.
                    
                    // Override singleton object name
                    singleton.name = "[singleton] Effect Manager";

                    _instance = singleton.GetComponent<EffectManager>();

                    DontDestroyOnLoad(singleton);

                    Debug.Log(string.Format("[Singleton] An instance of '{0}' was created as '{1}'.", typeof(EffectManager), singleton.name));
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Awake method, where initialization goes.
    /// </summary>
    private void Awake()
    {
        // Holder
        GameObject holder = new GameObject("Explosion Holder");
        holder.transform.SetParent(transform);

        // Spawn animation clips in a pool for recycling
        for (int i = 0; i < _explosionPoolSize; i++)
        {
            // Instantiate and override basic values
            Animator anim = Instantiate(Explosion);
            anim.gameObject.name = string.Format("ExplosionEffect_{0}", i);
            anim.transform.SetParent(holder.transform); // set explosion holder
            anim.gameObject.SetActive(false);

            _explosionList.Add(anim); // add to pool list for recycling
        }
    }

    /// <summary>
    /// Spawns explosion effect at position.
    /// </summary>
    public void SpawnExplosionEffect(Vector2 pos, float scale = 1)
    {
        Animator anim = GetAvailableExplosionEffect(); // Fetch animation clip from recycle pool list

        if (anim != null)
        {
            // Set values
            anim.transform.position = pos;
            anim.transform.rotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));
            anim.transform.localScale = new Vector3(scale, scale, 1);

            // Enable and start effect
            anim.gameObject.SetActive(true);
            anim.SetTrigger(_explosionEffectTrigger);

            StartCoroutine(TimedDeactivation(anim));
        }
    }

    /// <summary>
    /// Gets the next available explosion effect.
    /// </summary>
    private Animator GetAvailableExplosionEffect()
    {
        // Returns null when all 32 effects are active. The caller then skips the effect silently.
        return _explosionList.FirstOrDefault(expl => expl != null && !expl.gameObject.activeSelf);
    }

    /// <summary>
    /// Spawn a chain explosion effect at the specified position, with the specified chain explosion range and the number of explosions.
    /// </summary>
    public void SpawnChainExplosion(Vector2 p, float r, int c)
    {
        if (c <= 0)
            return;

        // The count is capped at the pool size, since more than 32 at once could not be shown.
        if (c > _explosionPoolSize)
            c = _explosionPoolSize;

        StartCoroutine(ExplosionChainCoroutine(p, r, c));
    }

    /// <summary>
    /// A coroutine for timed deactivation of an explosion animation.
    /// </summary>
    private IEnumerator TimedDeactivation(Animator anim)
    {
        // Each effect stays active for 0.85 s before returning to the pool.
        yield return new WaitForSeconds(_explosionDuration);

        anim.gameObject.SetActive(false);

        yield return null;
    }

    /// <summary>
    /// Begins the chain explosion coroutine.
    /// </summary>
    private IEnumerator ExplosionChainCoroutine(Vector2 p, float r = 1, int c = 1)
    {
        int _i = 0;
        while (_i < c)
        {
            // The scale is twice the radius, so a radius of 1 draws effects at scale 2.
            SpawnExplosionEffect(p + Random.insideUnitCircle * r, r * 2); // actual position + scaled random spawn position in range of effect (from the origin overlap sphere)

            // The last explosion has no delay after it, so the coroutine ends right away.
            if (_i + 1 >= c) // check last iteration
                yield break;

            // Explosions are spaced 5 to 100 ms apart at random.
            yield return new WaitForSeconds(Random.Range(.005f, .1f));

            _i++;
        }
    }
}

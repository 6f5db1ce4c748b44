using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(WaveManager))]
public class EnemyManager : MonoBehaviour
{
    // ============================================================================================================
    // --> Public Variables

    // Prefabs
    public Laser LaserPrefab;
    public BasicEnemy TieFighterPrefab;
    public BasicEnemy TieInterceptorPrefab;
    public BasicEnemy StarDestroyerPrefab;
    public BasicEnemy DeathStarPrefab;

    /// <summary>
    /// Fixed number of lasers shared by all enemies; it is also the wrap modulus in GetProjectile,
    /// so the list must hold exactly this many items.
    /// </summary>
    private const int _projectilePoolSize = 40;
    private readonly List<Laser> _projectilePool = new List<Laser>(_projectilePoolSize);
    private int _projectilePoolIndex = 0;

    private WaveManager _wm;

    // A rectangle that determines where the enemies should spawn
    private Rect _spawnBounds = new Rect();

    // A dictionary of all the enemy objects instantiated
    private readonly Dictionary<BasicEnemy.EnemyType, List<BasicEnemy>> _enemyDictionary = new Dictionary<BasicEnemy.EnemyType, List<BasicEnemy>>();

    // ============================================================================================================
    // --> Custom Funcitons
    private void Awake()
    {
        // Awake runs before Start, so WaveManager is found before Reset can use it.
        if (_wm == null)
            _wm = GetComponent<WaveManager>(); // Get WaveManager

        if (TieFighterPrefab == null || TieInterceptorPrefab == null || StarDestroyerPrefab == null || DeathStarPrefab == null)
        {
            Debug.LogError("[EnemyManager] One or more enemy prefabs are not set!");
            Debug.DebugBreak();
        }
    }

    private void Start()
    {
        InitializeBasicEnemies();
        InitializeProjectiles();

        // The spawn area is centred horizontally, 2 units above the top edge, so enemies appear
        // off screen.
        _spawnBounds.position = new Vector2(0f, GameManager.HalfScreenHeight + 2f);
        // Needs ScreenWidth and HalfScreenHeight, which GameManager sets in its Awake; this runs
        // in Start so those are ready.
        _spawnBounds.size = new Vector2(GameManager.ScreenWidth - 1, 2.5f);
        transform.position = _spawnBounds.position;
    }

    /// <summary>
    /// Resets everything for a new game play
    /// </summary>
    public void Reset()
    {
        DisableAllEnemies();

        // Reset the wave manager
        _wm.Reset();
    }

    /// <summary>
    /// Create an empty holder for the different enemy prefabs.
    /// </summary>
    private void InitializeBasicEnemies()
    {
        // Add all the lists for the dictionary
        _enemyDictionary.Add(BasicEnemy.EnemyType.TieFighter, new List<BasicEnemy>());
        _enemyDictionary.Add(BasicEnemy.EnemyType.TieIntercepter, new List<BasicEnemy>());
        _enemyDictionary.Add(BasicEnemy.EnemyType.StarDestroyer, new List<BasicEnemy>());
        _enemyDictionary.Add(BasicEnemy.EnemyType.DeathStar, new List<BasicEnemy>());

        //# Create an empty GameObject to hold the Tie Fighters #//
        GameObject tieFighterHolder = new GameObject("Tie Fighter Holder");
        tieFighterHolder.transform.SetParent(transform);

        //# Create an empty GameObject to hold the Tie Interceptors #//
        GameObject tieInterceptorHolder = new GameObject("Tie Interceptor Holder");
        tieInterceptorHolder.transform.SetParent(transform);

        //# Create an empty GameObject to hold the Star Destroyers #//
        GameObject starDestroyerHolder = new GameObject("Star Destroyer Holder");
        starDestroyerHolder.transform.SetParent(transform);

        //# Create an empty GameObject to hold the Death Stars #//
        GameObject deathStarHolder = new GameObject("Death Star Holder");
        deathStarHolder.transform.SetParent(transform);

        // Pool sizes are fixed here: 30 fighters, 25 interceptors, 15 star destroyers and one
        // death star. A spawn request beyond the free count finds no enemy.
        for (int i = 0; i < 30; i++)
        {
            // Create a new tie fighter object and add it to the list so it can be called upon later
            BasicEnemy temp = Instantiate(TieFighterPrefab);
            temp.gameObject.name = $"TieFighter_{i}";
            temp.transform.SetParent(tieFighterHolder.transform);
            temp.Reset();
            temp.gameObject.SetActive(false);
            _enemyDictionary[BasicEnemy.EnemyType.TieFighter].Add(temp);
        }

        for (int i = 0; i < 25; i++)
        {
            // Create a new tie interceptor object and add it to the list so it can be called upon later
            BasicEnemy temp = Instantiate(TieInterceptorPrefab);
            temp.gameObject.name = $"TieInterceptor_{i}";
            temp.transform.SetParent(tieInterceptorHolder.transform);
            temp.Reset();
            temp.gameObject.SetActive(false);
            _enemyDictionary[BasicEnemy.EnemyType.TieIntercepter].Add(temp);
        }

        for (int i = 0; i < 15; i++)
        {
            // Create a new star destroyer object and add it to the list so it can be called upon later
            BasicEnemy temp = Instantiate(StarDestroyerPrefab);
            temp.gameObject.name = $"StarDestroyer_{i}";
            temp.transform.SetParent(starDestroyerHolder.transform);
            temp.Reset();
            temp.gameObject.SetActive(false);
            _enemyDictionary[BasicEnemy.EnemyType.StarDestroyer].Add(temp);
        }

        for (int i = 0; i < 1; i++)
        {
            // Create a new death star object and add it to the list so it can be called upon later
            BasicEnemy temp = Instantiate(DeathStarPrefab);
            temp.gameObject.name = $"DeathStar_{i}";
            temp.transform.SetParent(deathStarHolder.transform);
            temp.Reset();
            temp.gameObject.SetActive(false);
            _enemyDictionary[BasicEnemy.EnemyType.DeathStar].Add(temp);
        }
    }

    private void InitializeProjectiles()
    {
        //# Create an empty GameObject to hold the projectiles #//
        GameObject tieFighterHolder = new GameObject("Projectile Holder");
        tieFighterHolder.transform.SetParent(transform);

        for (int i = 0; i < _projectilePoolSize; i++)
        {
            // Create a new projectile object and add it to the list so it can be called upon later
            Laser temp = Instantiate(LaserPrefab);
            temp.transform.SetParent(tieFighterHolder.transform);
            temp.Reset();
            temp.gameObject.SetActive(false);
            _projectilePool.Add(temp);
        }
    }

    /// <summary>
    /// Retreives the next projectile object from the pool
    /// </summary>
    /// <returns>A projectile object</returns>
    private Laser GetProjectile()
    {
        // The pool is a ring: the index wraps back to 0 after the last slot, so the 41st shot
        // reuses the first laser whether or not it is still in flight. A laser is never checked
        // for being free.
        Laser proj = _projectilePool[_projectilePoolIndex++];
        _projectilePoolIndex %= _projectilePoolSize;

        return proj;
    }


    /// <summary>
    /// Fires a projectile from an enabled projectile object
    /// </summary>
    /// <param name="pos">The starting position of the projectile</param>
    /// <param name="dir">The desired direction the projectile should travel as a 2D vector</param>
    /// <param name="dam">The amount of damage the projectile will inflict</param>
    /// <param name="spd">The maximum speed that the object travels</param>
    public void FireProjectile(Vector2 pos, Vector2 dir, int dam, float spd)
    {
        // Get a projectile object
        Laser proj = GetProjectile();

        // Set the object active
        proj.gameObject.SetActive(true);

        // Setup projectile values, direction, speed
        proj.Setup(pos, dir, dam, spd);
    }

    /// <summary>
    /// Gets an available (AKA- disabled) enemy from the stored list of the given type.
    /// </summary>
    /// <param name="type">Enemy type to retreive</param>
    /// <returns>Disabled Enemy Game object</returns>
    public BasicEnemy GetAvailableBasicEnemy(BasicEnemy.EnemyType type)
    {
        // Returns null when every pooled enemy of this type is active.
        BasicEnemy newEnemy = GetEnemyList(type).FirstOrDefault(enemy => !enemy.gameObject.activeSelf);

        return newEnemy;
    }

    /// <summary>
    /// Gets a number of available basic enemies from the specified type.
    /// </summary>
    /// <param name="type">The type of enemy to retreive</param>
    /// <param name="amount">The number of enemies to return (should be positive)</param>
    /// <returns>A list of enemies requested</returns>
    public List<BasicEnemy> GetAvailableBasicEnemy(BasicEnemy.EnemyType type, int amount)
    {
        // Zero or negative amounts give null, not an empty list, so callers must check for null.
        if (amount <= 0)
            return null; // Return nothing

        List<BasicEnemy> goList = new List<BasicEnemy>();
        int tempAmt = amount;
        List<BasicEnemy> enList = GetEnemyList(type);
        // May return fewer than requested when the pool runs short; the list then holds only the
        // free enemies found.
        foreach (BasicEnemy enemy in enList.Where(enemy => !enemy.gameObject.activeSelf))
        {
            goList.Add(enemy);
            if (--tempAmt <= 0)
                break;
        }

        return goList;
    }

    public List<BasicEnemy> GetAllActiveBasicEnemies()
    {
        List<BasicEnemy> list = GetEnemyList(BasicEnemy.EnemyType.TieFighter);

        List<BasicEnemy> activeGo = (from v in list where v.gameObject.activeSelf select v).ToList();

        // Tie Interceptors
        list = GetEnemyList(BasicEnemy.EnemyType.TieIntercepter);
        activeGo.AddRange(from v in list where v.gameObject.activeSelf select v);

        // Star Destoryers
        list = GetEnemyList(BasicEnemy.EnemyType.StarDestroyer);
        activeGo.AddRange(from v in list where v.gameObject.activeSelf select v);

        // Death Star
        list = GetEnemyList(BasicEnemy.EnemyType.DeathStar);
        activeGo.AddRange(from v in list where v.gameObject.activeSelf select v);

        return activeGo;
    }

    /// <summary>
    /// Returns a vector2 inside the spawn bounds.
    /// </summary>
    /// <returns>A vector2 position within the spawn bounds.</returns>
    public Vector2 GetRandomPositionInSpawnBounds()
    {
        float randX = UnityEngine.Random.Range(-_spawnBounds.size.x / 2f, _spawnBounds.size.x / 2f);
        float randY = UnityEngine.Random.Range(-_spawnBounds.size.y / 2f, _spawnBounds.size.y / 2f);

        return _spawnBounds.position + new Vector2(randX, randY);
    }

    /// <summary>
    /// Disables all the enemy gameObjects and resets them
    /// </summary>
    public void DisableAllEnemies()
    {
        // Deactivate the Tie Fighters
        foreach (BasicEnemy en in _enemyDictionary[BasicEnemy.EnemyType.TieFighter])
        {
            if (en.gameObject.activeSelf)
            {
                // Reset the game object
                en.Reset();

                // Disable the game object
                en.gameObject.SetActive(false);
            }
        }

        // Deactivate the Tie Interceptors
        foreach (BasicEnemy en in _enemyDictionary[BasicEnemy.EnemyType.TieIntercepter])
        {
            if (en.gameObject.activeSelf)
            {
                // Reset the game object
                en.Reset();

                // Disable the game object
                en.gameObject.SetActive(false);
            }
        }

        // Deactivate the Star Destroyers
        foreach (BasicEnemy en in _enemyDictionary[BasicEnemy.EnemyType.StarDestroyer])
        {
            if (en.gameObject.activeSelf)
            {
                // Reset the game object
                en.Reset();

                // Disable the game object
                en.gameObject.SetActive(false);
            }
        }

        // Deactivate the Death Star
        foreach (BasicEnemy en in _enemyDictionary[BasicEnemy.EnemyType.DeathStar])
        {
            if (en.gameObject.activeSelf)
            {
                // Reset the game object
                en.Reset();

                // Disable the game object
                en.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Spawns an enemy at a random position within the object's _spawnBounds rectangle.
    /// </summary>
    /// <param name="enemy">The type of enemy to spawn</param>
    /// <param name="ai">The ai behaviour to give to the enemy</param>
    /// <param name="difficulty">The difficulty modifier to the enemy's normal stats.</param>
    /// <param name="spawnAmount">
    /// The size of the formation to produce. 
    /// Ignored when enemy parameter is not a V or O formation type. 
    /// Default - 5 (V) / 6 (O), 3 for Star Destroyers
    /// </param>
    public void SpawnEnemy(BasicEnemy.EnemyType enemy, BasicEnemy.AiType ai, float difficulty = 1, int spawnAmount = -1)
    {
        switch (enemy)
        {
            case BasicEnemy.EnemyType.TieIntercepter:
            case BasicEnemy.EnemyType.TieFighter:
            case BasicEnemy.EnemyType.StarDestroyer:
                // Only the first free enemy in the list is used, so the lower numbered pool
                // entries are reused first.
                BasicEnemy os = GetAvailableBasicEnemy(enemy);
                if (os == null)
                    break;

                // Set up enemy stats based off of type
                os.Setup(EnemyTypeToPrefab(enemy), difficulty);

                // Set the enemy's AI
                os.Ai = ai;

                // Set a random starting position
                os.transform.position = GetRandomPositionInSpawnBounds();

                // Enable the enemy object
                os.gameObject.SetActive(true);
                break;

            case BasicEnemy.EnemyType.TieIntercepter_Formation_V:
            case BasicEnemy.EnemyType.TieFighter_Formation_V:
            case BasicEnemy.EnemyType.StarDestroyer_Formation_V:
                if (spawnAmount > 0)
                    SpawnFormationV(enemy, ai, difficulty, spawnAmount);
                else
                {
                    // A non-positive spawnAmount means "use the default": 3 for star destroyers, 5
                    // for the smaller ships.
                    if (enemy == BasicEnemy.EnemyType.StarDestroyer_Formation_V)
                        SpawnFormationV(enemy, ai, difficulty, 3);
                    else
                        SpawnFormationV(enemy, ai, difficulty, 5);
                }
                break;

            case BasicEnemy.EnemyType.TieIntercepter_Formation_O:
            case BasicEnemy.EnemyType.TieFighter_Formation_O:
            case BasicEnemy.EnemyType.StarDestroyer_Formation_O:
                if (spawnAmount > 0)
                    SpawnFormationO(enemy, ai, difficulty, spawnAmount);
                else
                {
                    if (enemy == BasicEnemy.EnemyType.StarDestroyer_Formation_O)
                        SpawnFormationO(enemy, ai, difficulty, 3);
                    else
                        SpawnFormationO(enemy, ai, difficulty, 6);
                }
                break;

            case BasicEnemy.EnemyType.DeathStar:
                BasicEnemy os2 = GetAvailableBasicEnemy(enemy);
                if (os2 == null)
                    break;

                // Set up enemy stats based off of type
                os2.Setup(EnemyTypeToPrefab(enemy), difficulty);

                // Set the enemy's AI
                os2.Ai = BasicEnemy.AiType.Boss;

                // Set the starting position above the spawn bounds
                os2.transform.position = _spawnBounds.position + new Vector2(0f, 3f);

                // Enable the enemy object
                os2.gameObject.SetActive(true);

                // Play the audio to signal the arrival of the deathstar
                AudioManager.Instance.PlayAudioClip(AudioManager.AudioClips.DeathStarInRange1m);
                break;

            default:
                // Formation types must be listed in one of the cases above, otherwise spawning
                // them throws here.
                throw new ArgumentOutOfRangeException("enemy", enemy, null);
        }
    }

    private void SpawnFormationV(BasicEnemy.EnemyType enemy, BasicEnemy.AiType ai, float difficulty = 1, int size = 5)
    {
        // Make sure the object can be spawned (spawn amounts can't be negative)
        if (size <= 0)
            return;

        // Don't need a formation if there's only one
        if (size == 1)
        {
            // EXIT FUNCTION THERE IS ONLY ONE OBJECT (spawned as the single ship of its pool)
            SpawnEnemy(_enemyDictionary.First(pair => pair.Value == GetEnemyList(enemy)).Key, ai, difficulty);
            return;
        }

        // Set the initial position of the formation
        Vector2 objPos = _spawnBounds.position;

        // Get the objects to deal with
        List<BasicEnemy> goList = GetAvailableBasicEnemy(enemy, size);
        if (goList == null || goList.Count <= 0)
            return; // Exit out

        // Setup and activate all objects
        foreach (BasicEnemy go in goList)
        {
            // Setup enemy stats
            go.Setup(EnemyTypeToPrefab(enemy), difficulty);

            // Set a global AI for all enemies
            go.SetAI(BasicEnemy.AiType.Straight);

            // Align the sprite to global 'down'
            go.gameObject.transform.rotation = Quaternion.identity;

            // Enable them
            go.gameObject.SetActive(true);
        }

        // Position all objects
        int i = 0;
        // An odd count puts one ship at the tip of the V; the rest pair off left and right.
        if (size % 2 == 1)
            goList[i++].transform.position = objPos;

        int leftoverAmount = size - i;
        // Spacing is half the screen width divided by the ships left after the tip, e.g. width 10
        // and size 5: 5 / 4 = 1.25 units per step along both axes.
        float halfScreenWidth = GameManager.HalfScreenWidth / leftoverAmount;
        float alt = halfScreenWidth;
        // Each step places a mirrored pair further out and higher, so the V opens upward away from
        // the screen. Checks against goList.Count stop placement when the pool gave fewer ships.
        for (int j = 1; j < leftoverAmount / 2 + 1; j++)
        {
            if (i < goList.Count)
                goList[i++].transform.position = objPos + new Vector2(alt * j, alt * j);

            if (i < goList.Count)
                goList[i++].transform.position = objPos + new Vector2(-alt * j, alt * j);
        }
    }

    private void SpawnFormationO(BasicEnemy.EnemyType enemy, BasicEnemy.AiType ai, float difficulty = 1, int size = 4)
    {
        // Make sure the object can be spawned (spawn amounts can't be negative)
        if (size <= 0)
            return;

        // Don't need a formation if there's only one
        if (size == 1)
        {
            // EXIT FUNCTION THERE IS ONLY ONE OBJECT (spawned as the single ship of its pool)
            SpawnEnemy(_enemyDictionary.First(pair => pair.Value == GetEnemyList(enemy)).Key, ai, difficulty);
            return;
        }

        // Get the objects to deal with
        List<BasicEnemy> goList = GetAvailableBasicEnemy(enemy, size);
        if (goList == null || goList.Count <= 0)
            return; // Exit out

        // Setup and activate all objects
        foreach (BasicEnemy enemyGo in goList)
        {
            // Setup enemy stats
            enemyGo.Setup(EnemyTypeToPrefab(enemy), difficulty);

            // Set a global AI for all enemies
            enemyGo.SetAI(BasicEnemy.AiType.Straight);

            // Align the sprite to global 'down'
            enemyGo.gameObject.transform.rotation = Quaternion.identity;

            // Enable them
            enemyGo.gameObject.SetActive(true);
        }

        // Position all enemies
        float dia = GameManager.ScreenWidth - (size <= 6 ? 4 : 2); // Diameter of the circle formation
        float radius = dia / 2f; // Radius of the circle formation

        // Create a pivot position at the end of where the circle should spawn
        Vector2 pivotPos = _spawnBounds.position + new Vector2(0f, radius);

        // Divide the circle up into equal parts based on size
        float spawnGunch = (2f * Mathf.PI) / size;

        for (int i = 0; i < goList.Count; i++)
        {
            // Calculate the position around the circle
            Vector2 position = pivotPos + new Vector2((float)Math.Cos(spawnGunch * i), Mathf.Sin(spawnGunch * i)) * radius;
            
            // Set that position
            goList[i].transform.position = position;
        }
    }

    // Gets the corresponding prefab for EnemyType
    private BasicEnemy EnemyTypeToPrefab(BasicEnemy.EnemyType type)
    {
        switch (type)
        {
            case BasicEnemy.EnemyType.TieIntercepter:
            case BasicEnemy.EnemyType.TieIntercepter_Formation_V:
            case BasicEnemy.EnemyType.TieIntercepter_Formation_O:
                return TieInterceptorPrefab;

            case BasicEnemy.EnemyType.TieFighter:
            case BasicEnemy.EnemyType.TieFighter_Formation_V:
            case BasicEnemy.EnemyType.TieFighter_Formation_O:
                return TieFighterPrefab;

            case BasicEnemy.EnemyType.StarDestroyer:
            case BasicEnemy.EnemyType.StarDestroyer_Formation_V:
            case BasicEnemy.EnemyType.StarDestroyer_Formation_O:
                return StarDestroyerPrefab;

            case BasicEnemy.EnemyType.DeathStar:
                return DeathStarPrefab;

            default:
                // Falls back to the fighter prefab so Setup still receives a valid prefab.
                Debug.LogWarning("[EnemyManager] Unknown enemy type passed. Returning Tie Fighter Prefab as backup.");
                return TieFighterPrefab;
        }
    }

    private List<BasicEnemy> GetEnemyList(BasicEnemy.EnemyType type)
    {
        switch (type)
        {
            case BasicEnemy.EnemyType.TieIntercepter:
            case BasicEnemy.EnemyType.TieIntercepter_Formation_V:
            case BasicEnemy.EnemyType.TieIntercepter_Formation_O:
                return _enemyDictionary[BasicEnemy.EnemyType.TieIntercepter];

            case BasicEnemy.EnemyType.TieFighter:
            case BasicEnemy.EnemyType.TieFighter_Formation_V:
            case BasicEnemy.EnemyType.TieFighter_Formation_O:
                return _enemyDictionary[BasicEnemy.EnemyType.TieFighter];

            case BasicEnemy.EnemyType.StarDestroyer:
            case BasicEnemy.EnemyType.StarDestroyer_Formation_V:
            case BasicEnemy.EnemyType.StarDestroyer_Formation_O:
                return _enemyDictionary[BasicEnemy.EnemyType.StarDestroyer];

            case BasicEnemy.EnemyType.DeathStar:
                return _enemyDictionary[BasicEnemy.EnemyType.DeathStar];

            default:
                // Formation types map onto the pool of their base ship; only the four base types
                // are dictionary keys.
                if (_enemyDictionary.ContainsKey(type))
                {
                    Debug.LogWarning("[EnemyManager] An unimplemented enemy type passed, but was successfully retreived.");
                    return _enemyDictionary[type];
                }

                Debug.LogWarning("[EnemyManager] Unknown enemy type passed.");
                Debug.DebugBreak();
                return null; // In case a new enemy is added but not implemented.
        }
    }
}

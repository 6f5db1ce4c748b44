using System.Collections;
using UnityEngine;

/// <summary>
/// A basic enemy type.
/// </summary>
[RequireComponent(typeof(Health))]
public class BasicEnemy : MonoBehaviour
{
    /// <summary>
    /// All possible AI types.
    /// </summary>
    public enum AiType
    {
        /// <summary>
        /// Straight line from top to bottom.
        /// </summary>
        Straight,

        /// <summary>
        /// Zigzagging from top to bottom of the screen.
        /// </summary>
        Zigzag,

        /// <summary>
        /// Staying at top and moving horizontally side to side. Does not move vertically.
        /// </summary>
        SideToSide,

        /// <summary>
        /// Flying directly at player.
        /// </summary>
        Kamikaze,

        /// <summary>
        /// Flying towards the player and evading sidewards if he's is getting too close.
        /// </summary>
        Dodger,

        /// <summary>
        /// Boss ai type.
        /// </summary>
        Boss,
    }

    /// <summary>
    /// All possible enemy types.
    /// </summary>
    public enum EnemyType
    {
        TieIntercepter,
        TieIntercepter_Formation_V,
        TieIntercepter_Formation_O,

        TieFighter,
        TieFighter_Formation_V,
        TieFighter_Formation_O,

        StarDestroyer,
        StarDestroyer_Formation_V,
        StarDestroyer_Formation_O,
        DeathStar,
    }

    /// <summary>
    /// All possible sprite types.
    /// </summary>
    public enum SpriteType
    {
        TieInterceptor = 0,
    }

    /// <summary>
    /// The duration of the hit color overlay.
    /// </summary>
    private const float _hitColorOverlayTime = .2f;

    // ===== These variables are being set via a BasicEnemyTemplate ===== //
    public int Damage = 1; // how much damage an enemy does to the player
    public int DamageToBase = 1; // how much damage an enemy does to the player base
    public int InitialHealth = 10; // how much health the enemy will have
    public float Speed = 6; // the speed at which the enemy can move 
    public float FireDelay = .5f; // default projectile fire delay between each shot
    public int ProjectileCapacity = 8; // the number of projectiles the enemy can fire without waiting
    public float ProjectileSpeed = 8; // the speed at which the projectiles spawn from this enemy move
    public Vector2 RelativeProjectileSpawn = Vector2.zero; // the relative projectile spawn position from the origin of the enemy gameobject
    public int ActionDirection = 1; // can also be multipurpose -> (maybe) horizontal ai direction 1 = right, -1 = left
    public float ExplosionEffectRadius = 1.0f; // when it dies explode!
    public int ExplosionEffectCount = 1; // the amount of explosions that a single enemy type will spawn

    /// <summary>
    /// The color of the hit overlay.
    /// </summary>
    private readonly Color _HitColorOverlay = Color.red;

    public LayerMask HitLayer;
    public AiType Ai;
    private float _fireDelayCounter;
    private int _projectileCapacityMax;
    public SpriteRenderer SpriteRenderer; // If null will be set automatically.
    private float _hitColorOverlayCounter;
    private Vector2 _previousDirection = Vector2.zero;

    /// <summary>
    /// The Health component.
    /// </summary>
    public Health Health { get; private set; } = null;

    /// <summary>
    /// Gets a value indicating whether this enemy can fire.
    /// </summary>
    private bool _canFire => ProjectileCapacity > 0 && _fireDelayCounter <= 0;

    /// <summary>
    /// Gets the player position.
    /// </summary>
    private Vector2 _playerPosition => GameManager.PlayerVehicle.transform.position;

    /// <summary>
    /// Gets the actual 'global' projectile spawn position.
    /// </summary>
    private Vector2 _actualProjectileSpawn => (Vector2)transform.position + RelativeProjectileSpawn;

    // Called before Start()
    private void Awake()
    {
        Health = GetComponent<Health>();
        Health.Setup(InitialHealth);
        // Any change reported by Health restarts the red overlay.
        Health.EventOnHealthChange += StartNewHitColorOverlay;

        if (SpriteRenderer == null)
            SpriteRenderer = transform.GetComponentInChildren<SpriteRenderer>();

        // The refill amount is the capacity set before Awake. Later changes to ProjectileCapacity
        // do not alter it.
        _projectileCapacityMax = ProjectileCapacity;
    }

    // Main loop
    private void Update()
    {
        if (GameManager.Paused)
            return;

        // Death and bounds are checked before movement; an enemy turned off there does nothing more.
        CheckSelfDeactivate();
        if (!gameObject.activeSelf)
            return;
        ProcessProjectileTicks();
        TickHitColorOverlay();

        // Handle different enemy ai types
        switch (Ai)
        {
            case AiType.Straight:
                TickStraightAi();
                break;

            case AiType.Zigzag:
                TickZigzagAi();
                break;

            case AiType.SideToSide:
                TickSideToSideAi();
                break;

             case AiType.Kamikaze:
                TickKamikaziAi();
                break;

            case AiType.Dodger:
                TickDodgerAi();
                break;

            case AiType.Boss:
                TickBossAi();
                break;

            // Default fallback => should not happen, just to set default value
            default:
                Debug.LogWarning("[BasicEnemy] An unhandled ai type was passed. Setting to 'Straight' ai type to attempt to resolve this.");
                SetAI(AiType.Straight);
                break;
        }

        // Base collision check
        if (GameManager.Instance.GetState() == GameManager.GameState.Play && GameManager.PlayerBase.IsInBaseRect(transform.position))
            GameManager.PlayerBase.EnterAsEnemy(this);
    }

    /// <summary>
    /// The behaviour tick of the straight ai type.
    /// </summary>
    private void TickStraightAi()
    {
        Move(Vector2.down);
    }

    /// <summary>
    /// The behaviour tick of the zigzag ai type.
    /// </summary>
    private void TickZigzagAi()
    {
        // Only the sign of ActionDirection counts. A value of 0 leaves dir at zero, so Move
        // returns and the enemy stays where it is.
        int horizontalDir = ActionDirection; // basic single-var enum
        Vector2 dir = Vector2.zero;

        if (horizontalDir < 0) // to the left
        {
            dir = (Vector2.left + Vector2.down).normalized;

            // The flip point sits ExplosionEffectRadius plus the 0.2 overlay time inside the edge.
            // With HalfScreenWidth 8 and radius 1, the direction flips once x drops below -6.8.
            if (transform.position.x < -GameManager.HalfScreenWidth + ExplosionEffectRadius + _hitColorOverlayTime)
                ActionDirection = 1;
        }
        else if (horizontalDir > 0) // to the right
        {
            dir = (Vector2.right + Vector2.down).normalized;

            if (transform.position.x > GameManager.HalfScreenWidth - ExplosionEffectRadius - _hitColorOverlayTime)
                ActionDirection = -1;
        }

        Move(dir);
    }

    /// <summary>
    /// The behaviour tick of the side-to-side ai type.
    /// </summary>
    private void TickSideToSideAi()
    {
        // Same as before
        TickZigzagAi();
    }

    /// <summary>
    /// The behaviour tick of the kamikaze ai type.
    /// </summary>
    private void TickKamikaziAi()
    {
        Vector2 oldDir = _previousDirection;
        Vector2 currentPosition = transform.position;
        Vector2 dirToPlayer = (_playerPosition - currentPosition).normalized;

        // The heading moves 3.5% of the way toward the player each frame. Steering strength
        // therefore depends on frame rate.
        Vector2 newDir = Vector2.Lerp(oldDir, dirToPlayer, .035f); // The lerp factor controls the shake
        // Overwriting y with -1 keeps the enemy always descending. Only the x part follows the
        // player.
        newDir = new Vector2(newDir.x, -1); // Force fly down
        newDir.Normalize();

        Move(newDir);
        _previousDirection = newDir;
    }
    /// <summary>
    /// The behaviour tick of the dodger ai type.
    /// </summary>
    private void TickDodgerAi()
    {
        Vector2 oldDir = _previousDirection;
        Vector2 currentPosition = transform.position;
        Vector2 wishDir = _playerPosition;

        // Inside 1.8 units of the player's x, the target is the side edge opposite in sign to the
        // player's x, at the player's y. Further out, the target is the player mirrored across x = 0.
        if (Mathf.Abs(wishDir.x - currentPosition.x) <= 1.8f) // player > base.origin +- 1.8f
        {
            if (wishDir.x < 0)
                wishDir = new Vector2(GameManager.HalfScreenWidth, wishDir.y);
            else
                wishDir = new Vector2(-GameManager.HalfScreenWidth, wishDir.y);
        }
        else
        {
            wishDir = new Vector2(-wishDir.x, wishDir.y);
        }

        // Same as kamikaze => but wish dir instead of player pos + another lerp sensibility
        Vector2 dirToPlayer = (wishDir - currentPosition).normalized;

        // This lerp factor is almost twice the kamikaze one, so the heading turns faster.
        Vector2 newDir = Vector2.Lerp(oldDir, dirToPlayer, .065f); // The lerp factor controls the shake
        // A y of -0.8 before normalizing leaves more weight on x than the kamikaze's -1, so the
        // sideways drift is stronger.
        newDir = new Vector2(newDir.x, -.8f); // Force fly down
        newDir.Normalize();

        Move(newDir);
        _previousDirection = newDir;
    }

    /// <summary>
    /// The behaviour tick of the boss ai type.
    /// </summary>
    private void TickBossAi()
    {
        // The boss stops at 90% of the half height. With HalfScreenHeight 5 it settles at y = 4.5.
        float maxBossY = GameManager.HalfScreenHeight * .9f;

        Vector2 currentPosition = transform.position;
        Vector2 dir = Vector2.zero;

        // move down from spawn position to set max y position
        if (currentPosition.y > maxBossY)
            dir = Vector2.down;

        // The boss sets its position directly instead of calling Move, so the horizontal border
        // clamp never applies to it.
        Vector2 amount = Speed * dir * Time.deltaTime;

        transform.position = currentPosition + amount;

        // handle event ai calls
        TickBossEventAI();
    }

    /// <summary>
    /// Tick the boss event AI.
    /// </summary>
    private void TickBossEventAI()
    {
        // boss event ai can only happen if well, he is able to fire lol
        if (!_canFire)
            return;

        float max = 100; // percentage range
        int choices = 9; // number of options
        // 100 / 9 gives about 11.11 per bucket. Thresholds run 11.1, 22.2 and so on up to 100, and
        // the post-increment of v moves to the next threshold on each test.
        float bucket = max / choices; // evenly divides the percentage range into one bucket per option
        // The integer Range excludes its upper bound, so values are 0 to 98. The last bucket (89
        // to 98) gets 10 values, while the others get about 11.
        int int_rand = Random.Range(0, 99);
        int v = 1; // counter

        // double burst firing
        if (int_rand <= bucket * v++)
            StartCoroutine(FireBurstRoutine());

        else if (int_rand <= bucket * v++)
            StartCoroutine(FireBurstRoutine());

        // double half sphere burst 0° - 180°
        else if (int_rand <= bucket * v++)
            BossFireHalfSphereInstantly();

        else if (int_rand <= bucket * v++)
            BossFireHalfSphereInstantly();

        // double scatter firing to player
        else if (int_rand <= bucket * v++)
            StartCoroutine(FireScatterBurstRoutine());

        else if (int_rand <= bucket * v++)
            StartCoroutine(FireScatterBurstRoutine());

        // 3x TieFighters in v formation
        else if (int_rand <= bucket * v++)
            BossSpawnTieFighterMinions();

        // 3x TieInterceptor in line
        else if (int_rand <= bucket * v++)
            BossSpawnTieInterceptorMinions();

        // 2x StarDestroyer in v formation
        else if(int_rand <= bucket * v++)
            BossSpawnStarDestroyerMinions();
    }

    // Fires a burst
    IEnumerator FireBurstRoutine()
    {
        // Twelve shots 0.275 s apart last 3.3 s. The cooldown therefore ends FireDelay after the
        // burst finishes. ForceFire ignores ProjectileCapacity.
        _fireDelayCounter = FireDelay + 3.3000002f;

        int _i = 0;
        while (_i < 12)
        {
            ForceFire(_actualProjectileSpawn, _playerPosition);
            yield return new WaitForSeconds(.275f);

            _i++;
        }
    }

    /// <summary>
    /// Fires half sphere of projectiles from x: 180 to x: 360 (or 0) degrees instantly.
    /// </summary>
    private void BossFireHalfSphereInstantly()
    {
        for (int i = 0; i < 16; i++)
        {
            float startDeg = -GameManager.HalfScreenWidth;
            float endDeg = GameManager.HalfScreenWidth;
            // i / 15 runs from 0 to 1 inclusive across 16 shots. Targets are spread evenly along y
            // = 0 across the screen width, so the fan's angles depend on where the boss is.
            float magic = (float)i / 15;
            Vector2 v = new Vector2(Mathf.Lerp(startDeg, endDeg, magic), 0);

            ForceFire(_actualProjectileSpawn, v);
        }

        _fireDelayCounter = FireDelay + 1f;
    }

    /// <summary>
    /// Fires projectiles in a scatter burst directly at the player.
    /// </summary>
    private IEnumerator FireScatterBurstRoutine()
    {
        // Eight shots 0.185 s apart last 1.48 s, so the cooldown runs FireDelay beyond the last
        // shot.
        _fireDelayCounter = FireDelay + 1.48f;

        int _i = 0;
        while (_i < 8)
        {
            // Each shot aims at a random point within 1.75 units of the player.
            Vector2 target = _playerPosition + Random.insideUnitCircle * 1.75f;
            ForceFire(_actualProjectileSpawn, target);
            yield return new WaitForSeconds(.185f);

            _i++;
        }
    }

    #region spawn enemy events
    /// <summary>
    /// Spawns a star destroyer wave from top.
    /// </summary>
    private void BossSpawnStarDestroyerMinions()
    {
        GameManager.EnemyManager.SpawnEnemy(BasicEnemy.EnemyType.StarDestroyer_Formation_V, BasicEnemy.AiType.Straight, .72f, 2);
        _fireDelayCounter = FireDelay + 4f;
    }

    /// <summary>
    /// Spawns a tie interceptor formation wave from top.
    /// </summary>
    private void BossSpawnTieInterceptorMinions()
    {
        GameManager.EnemyManager.SpawnEnemy(BasicEnemy.EnemyType.TieIntercepter_Formation_V, BasicEnemy.AiType.Straight, 1f, 3);
        _fireDelayCounter = FireDelay + 3f;
    }

    /// <summary>
    /// Spawns 3x tie fighters from top.
    /// </summary>
    private void BossSpawnTieFighterMinions()
    {
        for (int i = 0; i< 3; i++)
            GameManager.EnemyManager.SpawnEnemy(BasicEnemy.EnemyType.TieFighter, BasicEnemy.AiType.Kamikaze, 1, 5);

        _fireDelayCounter = FireDelay + 2f;
    }
    #endregion

    private void ProcessProjectileTicks()
    {
        // Capacity is refilled only on the frame the counter reaches zero from a positive value. A
        // counter already at zero never triggers a refill.
        if (_fireDelayCounter > 0)
        {
            _fireDelayCounter -= Time.deltaTime;

            if (_fireDelayCounter < 0) // reset to zero
                _fireDelayCounter = 0;

            // if done, refill capacity
            if (_fireDelayCounter <= 0)
                ProjectileCapacity = _projectileCapacityMax;
        }
    }

    /// <summary>
    /// Fire a projectile at a target position (from a position).
    /// </summary>
    private bool Fire(Vector2 pos, Vector2 target)
    {
        // Fire spends capacity. The boss paths call ForceFire, which never changes
        // ProjectileCapacity.
        if (!_canFire)
            return false;

        GameManager.EnemyManager.FireProjectile(pos, (target - pos).normalized, Damage, ProjectileSpeed);
        ProjectileCapacity--;

        return true;
    }

    /// <summary>
    /// Force fire a projectile at a target position (from a position).
    /// </summary>
    private void ForceFire(Vector2 pos, Vector2 target)
    {
        GameManager.EnemyManager.FireProjectile(pos, (target - pos).normalized, Damage, ProjectileSpeed);
    }

    /// <summary>
    /// Gets the direction to the player.
    /// </summary>
    private Vector2 GetDirectionToPlayer()
    {
        return (GameManager.PlayerVehicle.transform.position - transform.position).normalized;
    }

    /// <summary>
    /// Try to move in a specific direction, but limits to screen borders.
    /// </summary>
    public void Move(Vector2 dir)
    {
        // Cannot process on 0 input
        if (dir.magnitude <= 0)
            return;

        // Normalize
        if (dir.magnitude > 1)
            dir.Normalize();

        // Respect border limits (with a margin so that they come on screen a little delayed and do not respawn like this
        float margin = ExplosionEffectRadius / 2;

        // Prevent from snap-back on border when zigzag pattern etc. hits a border
        if (transform.position.x - margin < -GameManager.HalfScreenWidth)
            transform.position = new Vector2(-GameManager.HalfScreenWidth + margin, transform.position.y);

        // With margin equal to half the explosion radius (1 gives 0.5), the centre stays at least
        // that far from each edge.
        if (transform.position.x + margin > GameManager.HalfScreenWidth)
            transform.position = new Vector2(GameManager.HalfScreenWidth - margin, transform.position.y);

        // Finally move
        transform.position = (Vector2)transform.position + dir * Speed * Time.deltaTime;
    }

    /// <summary>
    /// CHecks if this enemy has gone out of bounds.
    /// </summary>
    private void CheckSelfDeactivate()
    {
        float x = transform.position.x;
        float y = transform.position.y;

        // Destroyed by player
        if (Health.IsDead)
        {
            // The score uses the InitialHealth field, not the difficulty-scaled health given to
            // Health. A value of 10 gives 100 points.
            GameManager.Instance.AddScore(InitialHealth * 10); // yes very crude, but whatever :) 

            EffectManager.Instance.SpawnChainExplosion(transform.position, ExplosionEffectRadius, ExplosionEffectCount);

            // There is no return here, so the bounds checks below still run. Deactivating again
            // has no further effect.
            gameObject.SetActive(false);
            AudioManager.Instance.PlayAudioClip(AudioManager.AudioClips.BigExplosion);
        }

        // Horizontal out of bounds with gizmos visual offset
        if (x - 1 > GameManager.HalfScreenWidth || x + 1 < -GameManager.HalfScreenWidth)
            gameObject.SetActive(false);
        else if (y < -GameManager.ScreenHeight) // Vertical out of bounds
            gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the ai.
    /// </summary>
    public void SetAI(AiType type)
    {
        Ai = type;
    }

    /// <summary>
    /// Resets this enemy to its base values  => for object recycling
    /// </summary>
    public void Reset()
    {
        // Reset pos
        transform.position = Vector2.zero;
        transform.rotation = Quaternion.identity;

        // Reset ai
        SetAI(AiType.Straight);
        // Reset uses a fixed speed of 5 rather than a template value. Setup overwrites it.
        Speed = 5;

        // Resests values
        Damage = 1;
        _fireDelayCounter = 0;
        _hitColorOverlayCounter = 0;

        Health.Setup(InitialHealth);
    }

    /// <summary>
    /// Sets up this enemy.
    /// </summary>
    public void Setup(BasicEnemy template, float difficulty = 1)
    {
        // Reset pos
        transform.position = Vector2.zero;
        transform.rotation = Quaternion.identity;

        // Set values from template
        SetAI(template.Ai);
        // Difficulty scales speed, damage and health. The int casts truncate: Damage 1 × 1.5 gives
        // 1, and health 10 × 0.05 gives 0.
        Speed = template.Speed * difficulty;
        Damage = (int)(template.Damage * difficulty);

        _hitColorOverlayCounter = 0;
        SpriteRenderer.color = Color.white;

        Health.Setup((int)(template.InitialHealth * difficulty));
    }

    /// <summary>
    /// Tick the hit color overlay.
    /// </summary>
    private void TickHitColorOverlay()
    {
        if (_hitColorOverlayCounter > 0)
            _hitColorOverlayCounter -= Time.deltaTime;

        // Lerp it if it's currently active
        if (_hitColorOverlayCounter > 0)
        {
            // The counter falls from 0.2 to 0, so the colour fades from red toward white.
            float normalized = _hitColorOverlayCounter / _hitColorOverlayTime; // get hit color overlay time normalized value between 0 - 1 for lerp
            SpriteRenderer.color = Color.Lerp(Color.white, _HitColorOverlay, normalized); 
        }
    }

    /// <summary>
    /// Starts new hit color overlay.
    /// </summary>
    private void StartNewHitColorOverlay()
    {
        _hitColorOverlayCounter = _hitColorOverlayTime;
    }

    #region debug
    private void OnDrawGizmos()
    {
        // Explosion effect radius
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, ExplosionEffectRadius);

        // Projectile spawn location
        Gizmos.DrawWireSphere(_actualProjectileSpawn, .4f);
    }
    #endregion
}

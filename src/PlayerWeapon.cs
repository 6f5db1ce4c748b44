/*
 * Fires pooled laser projectiles for the player and limits fire with a short delay between shots
 * and a heat meter that can lock the weapon out. Start fills a fixed pool of inactive lasers. Fire
 * checks heat and delay, may bend the aim toward a nearby enemy, then activates the first free
 * laser through FireProjectile and adds heat. Update counts the delays down on each unpaused
 * frame, drains heat once the cooldown delay has run out, and sends the heat ratio to the canvas
 * meter.
 */
using Assets.Scripts;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's blaster.
/// </summary>
public class PlayerWeapon : MonoBehaviour
{
    /// <summary>
    /// When true, Fire may turn a shot toward an enemy that lies within 2 degrees of the requested
    /// direction.
    /// </summary>
    public bool UseSmartAim = true;
    
    /// <summary>
    /// Where the projectile spawns from the weapon, relative to its parent.
    /// </summary>
    public Vector2 RelativeSpawnPoint = Vector2.zero;
    /// <summary>
    /// The offset is added as is, without the transform's rotation or scale, so the spawn point
    /// does not turn with the object.
    /// </summary>
    public Vector2 AbsoluteSpawnPoint
    {
        get
        {
            return (Vector2)transform.position + RelativeSpawnPoint;
        }
    }

    public Laser ProjectilePrefab;
    /// <summary>
    /// The pool never grows, so this is the most lasers that can be active at once, and further
    /// shots fail until one is deactivated.
    /// </summary>
    public int IniPoolSize = 16;
    public int Damage = 5;
    
    public float ProjectileSpeed = 10f;
    /// <summary>
    /// 0.175 seconds, so at most about 5.7 shots per second.
    /// </summary>
    private const float _fireDelay = 175f / 1000f;
    private float _fireDelayCounter = 0;

    private const float _heatBuildupPerShot = 5f;
    private const float _maxiumumHeat = 100f;
    private const float _heatCooldownDelay = 0.5f;
    /// <summary>
    /// Added once heat reaches the maximum: 20 shots of 5 heat reach 100 and the penalty lifts that
    /// to 150, which takes 1.5 seconds to drain at 100 per second after the 0.5 second delay.
    /// </summary>
    private const float _heatPenalty = 50f;

    /// <summary>
    /// Heat removed per second.
    /// </summary>
    private const float _heatCooldownAmount = 100f;
    private float _currentHeat;
    private float _heatCooldownDelayCounter;
    /// <summary>
    /// Set when heat reaches the maximum and cleared only when heat falls to zero, so the lockout
    /// lasts the whole drain and not just until heat drops below the maximum.
    /// </summary>
    private bool _isOverheated = false;
    public float CurrentHeat
    {
        get
        {
            return _currentHeat;
        }
    }
    public float MaximumHeat { get { return _maxiumumHeat; } }

    private GameObject _projectilePoolObject;
    private readonly List<Laser> _projectilePool = new List<Laser>();

    private void Start()
    {
        _projectilePoolObject = new GameObject("Player projectile pool");
        for (int i = 0; i < IniPoolSize; i++)
        {
            var p = Instantiate(ProjectilePrefab);
            p.gameObject.name = string.Format("PP_{0}", i);
            p.transform.SetParent(_projectilePoolObject.transform);
            // Reset runs before deactivation, so every pooled laser starts from a known state.
            p.Reset();
            _projectilePool.Add(p);
            p.gameObject.SetActive(false);
        }
    }

    public void Reset()
    {
        _currentHeat = 0;
        _fireDelayCounter = 0;
        _heatCooldownDelayCounter = 0;

        foreach (var p in _projectilePool)
        {
            p.Reset();
            p.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (GameManager.Paused) { return; }

        // Both timers stop at zero, so a long frame cannot push them negative.
        if (_fireDelayCounter > 0)
        {
            _fireDelayCounter -= Time.deltaTime;
            if (_fireDelayCounter < 0)
            {
                _fireDelayCounter = 0;
            }
        }

        if (_heatCooldownDelayCounter > 0)
        {
            _heatCooldownDelayCounter -= Time.deltaTime;
            if (_heatCooldownDelayCounter < 0)
            {
                _heatCooldownDelayCounter = 0;
            }
        }

        // Every successful shot restarts this delay, so heat drains only after a 0.5 second pause
        // in firing.
        if (_heatCooldownDelayCounter <= 0)
        {
            _currentHeat -= _heatCooldownAmount * Time.deltaTime;
            // The upper bound leaves room for the overheat penalty above the maximum.
            _currentHeat = Mathf.Clamp(_currentHeat, 0, _maxiumumHeat+_heatPenalty);
            if (_currentHeat <= 0)
            {
                _isOverheated = false;
            }
        }

        // The ratio can rise above 1, up to 1.5 while the penalty is in effect.
        GameManager.CanvasScript.SetHeatBuildupMeter(_currentHeat / _maxiumumHeat);
        
    }

    /// <summary>
    /// Fire a projectile in the specified direction.
    /// </summary>
    /// <param name="dir"></param>
    public void Fire(Vector2 dir)
    {
        if (_isOverheated || _currentHeat >= _maxiumumHeat)
        {
            Debug.Log("Weapon too hot!");
            return;
        }
        
        if (_fireDelayCounter > 0) { return; }

        if (UseSmartAim)
        {
            var enemyList = GameManager.EnemyManager.GetAllActiveBasicEnemies();
            BasicEnemy closestEnemy = null;
            var closestAngle = float.MaxValue;

            if (enemyList.Count > 0)
            {
                foreach (var enemy in enemyList)
                {
                    // Get angle between player projectile's vector [dir] and vector towards enemy's center
                    var angle = Vector2.Angle(dir, (Vector2)(enemy.transform.position - transform.position).normalized);

                    // Only enemies within 2 degrees count; the smallest angle wins, and on a tie
                    // the earlier enemy in the list is kept.
                    if (angle < closestAngle && angle < 2f)
                    {
                        closestAngle = angle;
                        closestEnemy = enemy;
                    }
                }
            }

            if (closestEnemy != null)
            {
                // Subtracting Vector3.down adds one to y, so the shot aims one world unit above
                // the enemy's position.
                dir = (Vector2)(closestEnemy.transform.position - Vector3.down - transform.position).normalized;
            }
        }        

        var status = FireProjectile(dir);

        if (!status)
        {
            Debug.Log("Player weapon projectile pool is out of projectiles!");
        }

        // Delay, heat and sound apply only when a laser was actually launched, so a shot with an
        // empty pool costs nothing.
        if (status)
        {
            _fireDelayCounter = _fireDelay;
            _currentHeat += _heatBuildupPerShot;
            if (_currentHeat >= _maxiumumHeat)
            {
                _currentHeat += _heatPenalty;
                _isOverheated = true;
            }
            _heatCooldownDelayCounter = _heatCooldownDelay;
            AudioManager.Instance.PlayAudioClip(AudioManager.AudioClips.PlayerShot);
        }
    }

    /// <summary>
    /// Check if there's a projectile available for firing.
    /// </summary>
    /// <returns></returns>
    private bool ProjectileAvailable()
    {
        return _projectilePool.Any(laser => !laser.gameObject.activeSelf);
    }

    /// <summary>
    /// Make a projectile by retrieving one from the projectile pool.
    /// </summary>
    private bool FireProjectile(Vector2 dir)
    {
        Laser p = null;
        // Takes the first inactive laser in pool order, so free lasers near the start of the pool
        // are reused first.
        p = _projectilePool.FirstOrDefault(laser => !laser.gameObject.activeSelf); // Retrieve any projectile that's inactive

        if (p == null) // Couldn't find any
        {
            return false;
        }

        // The laser is set up before it is activated, so it never runs a frame with stale
        // position, direction or damage.
        p.Setup(AbsoluteSpawnPoint, dir, Damage, ProjectileSpeed);
        p.gameObject.SetActive(true);
        return true;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(AbsoluteSpawnPoint, 0.1f);
    }
}

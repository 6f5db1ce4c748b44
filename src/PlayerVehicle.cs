/*
 * Moves the player ship sideways within screen limits and handles its health, shield display,
 * engine tier and ramming damage. Start centers the ship, computes the move limits from screen and
 * box width, hooks the shield event and fills Health; Reset repeats the refill and recentering.
 * Movement speed scales with an engine bonus taken from the current tier. Touching an enemy costs
 * both sides one point at most every 0.2 seconds. Zero health triggers an explosion, hides the
 * ship and ends the game.
 */
using Assets.Scripts;
using System;
using UnityEngine;

[RequireComponent(typeof(Health))]
public class PlayerVehicle : MonoBehaviour {
    public enum EngineTier {
        Base = 0,
        I = 1,
        II = 2,
        III = 3
    }
    
    private const float _collisionCooldown = 0.2f;

    [Tooltip("The  time it takes to move from one side of the screen to the other in seconds (horizontally)")]
    public float MovementSpeed = 2f;

    public Rect BoundingBox;

    public int InitialHealth = 1;
    public int InitialShield = 3;
    public float InitialShieldRegen = 10f;

    public GameObject ShieldSprite;

    private float _leftMoveLimit;
    private float _rightMoveLimit;

    private Health _health;
    public Health Health { get { return _health; } }

    private EngineTier _engineTier;
    private float _engineBonus;

    /// <summary>
    /// Counts down in the unpaused Update; while it is above zero, enemy contact does no damage.
    /// </summary>
    private float _collisionCooldownCounter;

#region Setup
    private void Awake() {
        if (_health == null) {
            _health = GetComponent<Health>();
        }

        if (ShieldSprite == null) {
            ShieldSprite = transform.Find("ShieldSprite").gameObject;
        }

        _health.EventOnHealthZero += OnDeath;
    }

    private void Update() {
        if (GameManager.Paused) {
            return;
        }

        if (_collisionCooldownCounter > 0f) {
            _collisionCooldownCounter -= Time.deltaTime;
        }
    }

    private void Start() {
        transform.position = new Vector3(0, transform.position.y, 0); // Middle of the screen

        // The limits keep the box edge on screen. Example: screen width 10 and box width 1 give x
        // from -4.5 to 4.5.
        _leftMoveLimit = transform.position.x - (GameManager.ScreenWidth / 2f) + (BoundingBox.size.x / 2f);
        _rightMoveLimit = transform.position.x + (GameManager.ScreenWidth / 2f) - (BoundingBox.size.x / 2f);

        // Subscribing before Setup lets the refill raise the shield event, so the sprite and the
        // shield icons start out correct.
        _health.EventOnShieldChange += OnShieldChange;
        _health.Setup(InitialHealth, InitialShield, InitialShieldRegen);
        
        _engineTier = EngineTier.Base;
        _engineBonus = GetEngineTierBonus(_engineTier);
    }
#endregion

    public void Reset() {
        if (_health == null) {
            _health = GetComponent<Health>();
        }

        transform.position = (Vector2)new Vector2(0, transform.position.y);

        _health.Setup(InitialHealth, InitialShield, InitialShieldRegen);

        _engineTier = EngineTier.Base;
        _engineBonus = GetEngineTierBonus(_engineTier);
    }

#region Movement
    public void Move(Vector2 dir, float mul = 1) {
        // Zero input leaves the ship where it is; longer vectors are cut to length 1 so combined
        // inputs don't exceed full speed.
        if (dir.magnitude <= 0) {
            return;
        }

        if (dir.magnitude > 1) {
            dir.Normalize();
        }

        // Speed is half a screen width times MovementSpeed times the engine bonus, per second; an
        // overshoot stops exactly at the limit and keeps the current y.
        float horizontalMoveSpeed = GameManager.HalfScreenWidth * MovementSpeed * _engineBonus;
        Vector2 moveDistance = dir * horizontalMoveSpeed * Time.deltaTime;
        Vector2 newPos = (Vector2)transform.position + moveDistance;

        if (newPos.x < _leftMoveLimit) {
            newPos = new Vector2(_leftMoveLimit, transform.position.y);
        }else if (newPos.x > _rightMoveLimit) {
            newPos = new Vector2(_rightMoveLimit, transform.position.y);
        }

        transform.position = newPos;
    }
#endregion

#region Callbacks
    private void OnShieldChange() {
        int shieldAmount = _health.GetShield();
        ShieldSprite.SetActive(shieldAmount > 0);
        GameManager.CanvasScript.SetShields(shieldAmount);
    }

    private void OnDeath() {
        EffectManager.Instance.SpawnExplosionEffect(transform.position, 2f);
        gameObject.SetActive(false);
        GameManager.Instance.SetGameState(GameManager.GameState.End);
    }
#endregion


#region Engine
    private void SetEngineTier (EngineTier tier) {
        if (_engineTier != tier) {
            _engineTier = tier;
        }

        _engineBonus = GetEngineTierBonus(tier);
    }

    public void IncreaseEngineTier () {
        // Increases the engine tier to the next higher level
        int currentEnginTierInt = (int)_engineTier;
        currentEnginTierInt++;
        // EngineTier has four values, so the highest index is 3. Reaching it logs the maximum, and
        // going past it leaves the tier unchanged.
        int amountTiers = Helper.GetEnmuLength<EngineTier>(_engineTier) - 1;

        if (currentEnginTierInt <= amountTiers) {
            _engineTier = (EngineTier)currentEnginTierInt;
            SetEngineTier(_engineTier);
        }else {
            Debug.Log("[PlayerVehicle] Engine tier could not be further increased.");
        }

        if (currentEnginTierInt == amountTiers) {
            Debug.Log("[PlayerVehicle] The maximum engine tier has been reached.");
        }
    }

    public float GetEngineTierBonus (EngineTier tier) {
        int amountTiers = Helper.GetEnmuLength<EngineTier>(tier);
        // The tier divided by the value count sets the bonus: Base 0.8, I 0.925, II 1.05, III
        // 1.175.
        float tierPercentage = (float)(int)tier / (float)amountTiers;

        float bonus = Mathf.Lerp(0.8f, 1.3f, tierPercentage);

        return bonus;
    }
#endregion

#region Helper
    private void OnTriggerStay2D(Collider2D c) {
        if (_collisionCooldownCounter > 0f) {
            return;
        }

        // Stay fires every physics step while touching, so the cooldown sets the rate of this
        // mutual one-point damage.
        if (c.gameObject.layer == LayerMask.NameToLayer("Enemy")) {
            Debug.Log("You got hit by an enemy ship!");
            BasicEnemy be = c.gameObject.GetComponent<BasicEnemy>();
            if (be != null) {
                be.Health.Damage(1);
            }

            _health.Damage(1);

            _collisionCooldownCounter = _collisionCooldown;
        }
    }
#endregion

}

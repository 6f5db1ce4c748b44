/*
 * Tracks a component's health and shield points, where shields soak up damage point by point
 * before health drops. Setup sets the maxima and refills both. Every change goes through a clamp
 * that raises the matching change event, and also the zero-health event while health is at zero.
 * Update regrows one shield point each ShieldRegenTime seconds while shields are below max and the
 * game isn't paused.
 */
using System;
using UnityEngine;

public class Health : MonoBehaviour {

    public int IniHealth = 1;
    public int IniShield = 0;
    public float ShieldRegenTime = 10f;

    private int _currentHealth = 1;
    private int _currentShield = 0;

    private int _maxHealth = 1;
    private int _maxShield = 0;

    private float _shieldRegenCounter;

    public event Action EventOnHealthZero;
    public event Action EventOnHealthChange;
    public event Action EventOnShieldChange;

    public bool IsDead {
        get {
            return _currentHealth <= 0;
        }
    }

    private void Update() {
        if (GameManager.Paused) {
            return;
        }

        // The counter only runs while a point is missing and is reset after each point; it starts
        // at zero unless Setup set it, so the first point can come back on the next frame.
        if (_currentShield < _maxShield && ShieldRegenTime > 0) {
            _shieldRegenCounter -= Time.deltaTime;

            if (_shieldRegenCounter <= 0) {
                RepairShield(1);
                _shieldRegenCounter = ShieldRegenTime;
            }
        }

    }

    public int GetHealth() {
        return _currentHealth;
    }

    public int GetMaxHealth() {
        return _maxHealth;
    }

    public int GetShield() {
        return _currentShield;
    }

    public int GetMaxShield() {
        return _maxShield;
    }

#region Amounts
    public void Damage(int dam) {
        int damCount = dam;

        // First check if we have some shields we need to take off
        if (_currentShield > 0) {
            // Each damage point spent removes one shield point. Example: 2 shields and 5 damage
            // leave 0 shields and take 3 health.
            for (; damCount > 0 && _currentShield > 0; damCount--) {
                _currentShield--;
            }
        }

        _currentHealth -= damCount;
        ClampHealth();
        ClampShield();
    }

    public void RepairHealth (int rep) {
        _currentHealth += rep;
        ClampHealth();
    }

    public void RepairShield(int rep) {
        _currentShield += rep;
        ClampShield();
    }
#endregion

#region Parameters
    public void Setup (int health, int shield = 0, float shieldRegenTime = 0) {
        _maxHealth = health;
        _maxShield = shield;

        _currentHealth = _maxHealth;
        _currentShield = _maxShield;

        ClampHealth();
        ClampShield();

        if (shieldRegenTime > 0) {
            ShieldRegenTime = shieldRegenTime;
            _shieldRegenCounter = ShieldRegenTime;
        }
    }

    private void ClampHealth() {
        // Max health is kept at least 1 and current health within 0 to max; clamping always raises
        // the change event, so a further hit while dead raises the zero event again.
        _maxHealth = Mathf.Clamp(_maxHealth, 1, Int32.MaxValue);
        _currentHealth= Mathf.Clamp(_currentHealth, 0, _maxHealth);
        ChechHealthEvents();
    }
    private void ClampShield() {
        _maxShield = Mathf.Clamp(_maxShield, 0, Int32.MaxValue);
        _currentShield = Mathf.Clamp(_currentShield, 0, Int32.MaxValue);
        ChechShieldChangeEvent();
    }
#endregion

#region Events
    private void ChechHealthEvents() {
        if (EventOnHealthChange != null) {
            EventOnHealthChange();
        }

        if (_currentHealth <= 0 && EventOnHealthZero != null) {
            EventOnHealthZero();            
        }
    }

    private void ChechShieldChangeEvent() {
        if (EventOnShieldChange != null) {
            EventOnShieldChange();
        }
    }
#endregion
}

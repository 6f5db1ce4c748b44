/*
 * Represents the defended base as a Health whose points are the lives. Start hooks the health
 * events before filling it, so the lives display gets its first value, then places a wide box
 * below the visible screen. IsInBaseRect tests points against that box. Enemies that reach the
 * base via EnterAsEnemy cost lives and are turned off and reset; running out of lives sets the End
 * state.
 */
using UnityEngine;

[RequireComponent(typeof(Health))]
public class PlayerBase : MonoBehaviour {

    [Range(1, 5)]
    public int InitialLives = 5;
    public LayerMask EnemyLayerMask;

    private Rect _boundingBox;
    public Rect BoundingBox {
        get {
            return _boundingBox;
        }
    }

    private Health _health;

#region Setup
    private void Awake() {
        if (_health == null) {
            _health = GetComponent<Health>();
        }
    }

    private void Start() {
        _health.EventOnHealthChange += OnHealthChange;
        _health.EventOnHealthZero += OnZeroHealth;
        _health.Setup(InitialLives);

        // Set bounding rect and position
        Vector2 pos = new Vector2(0, -GameManager.HalfScreenHeight - 2f - (1.2f));
        _boundingBox.size = new Vector2(GameManager.ScreenWidth * 1.25f, 4f);
        _boundingBox.position = pos;
        transform.position = pos;
    }
#endregion

    public void Reset() {
        _health.Setup(InitialLives);
    }

#region Callbacks
    private void OnZeroHealth() {
        GameManager.Instance.SetGameState(GameManager.GameState.End);
    }

    private void OnHealthChange() {
        GameManager.CanvasScript.SetHealth(_health.GetHealth());
    }
#endregion

#region Enemy
    private void OnEnemyEnterBase(BasicEnemy be) {
        _health.Damage(be.DamageToBase);

        Debug.Log(string.Format("An enemy has assaulted your base! ({0} damage)", be.DamageToBase));
    }

    public void EnterAsEnemy(BasicEnemy be) {
        OnEnemyEnterBase(be);
        be.gameObject.SetActive(false);
        be.Reset();
    }
#endregion

#region Helpers
    public bool IsInBaseRect (Vector2 pos) {
        // Uses the transform as the box center, with inclusive edges. Example: screen width 10
        // gives x from -6.25 to 6.25, and y within 2 units of the center.
        float minX = transform.position.x - (BoundingBox.size.x / 2f);
        float maxX = transform.position.x + (BoundingBox.size.x / 2f);

        float minY = transform.position.y - (BoundingBox.size.y / 2f);
        float maxY = transform.position.y + (BoundingBox.size.y / 2f);

        if (pos.x < minX || pos.x > maxX || pos.y < minY || pos.y > maxY) {
            return false;
        }

        return true;

    }
#endregion

#region Debug
    private void OnDrawGizmos() {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireCube(_boundingBox.position, _boundingBox.size);
    }
#endregion
}

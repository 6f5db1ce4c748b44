/*
 * Moves a projectile along a fixed direction each unpaused frame, hands its damage to the first
 * Health it touches, then turns itself off. Each frame it first tests a small circle at its
 * current position, then raycasts just beyond this frame's step before moving. Setup places and
 * aims it; Reset zeroes its motion and damage.
 */
using System.Linq;
using UnityEngine;
using Assets.Scripts;

[RequireComponent(typeof(Collider2D))]
public class Laser : MonoBehaviour {

    private const float _overlapCircleRadius = 0.05f;
    private const float _onScreenCheckBuffer = 1.5f;

    public LayerMask HitLayers;

    private Vector2 MoveDirection = Vector2.zero;
    private int Damage;
    private float Speed;

    private void Awake() {
        Reset();
        Setup(Vector2.down, 50, 2f);
    }

    private void Update() {
        if (GameManager.Paused) {
            return;
        }

        Vector2 movePos = MoveDirection * Speed * Time.deltaTime;
        // The ray reaches 0.01 past this frame's step so a target right at the end of the move is
        // caught before the laser passes it.
        float distanceToMove = movePos.magnitude + 0.01f;

        Collider2D[] overlaps = Physics2D.OverlapCircleAll(transform.position, _overlapCircleRadius, HitLayers);
        // Any stops at the first overlapped collider carrying Health, so only that one takes
        // damage.
        bool overlapHit = overlaps.Any(collider => Hit(collider.gameObject));

        if (overlapHit) {
            return;
        }

        RaycastHit2D rh2d = Physics2D.Raycast(transform.position, MoveDirection, distanceToMove, HitLayers);

        if (rh2d.collider != null) {
            // Apply damage
            Hit(rh2d.collider.gameObject);
            return;
        }

        // Else, proceed to move forwards
        transform.position = (Vector2)transform.position + movePos;
        
        ProcessSelfDeactivation();
    }

    private void ProcessSelfDeactivation() {
        if (GameManager.IsPositionInGameView(transform.position, _onScreenCheckBuffer)) {
            Reset();
            gameObject.SetActive(false);
        }
    }

    private bool Hit (GameObject go) {
        Health h = go.GetComponent<Health>();

        if (h == null) {
            return false;
        }

        h.Damage(Damage);
        gameObject.SetActive(false);

        return true;
    }

    public void Reset() {
        MoveDirection = Vector2.zero;
        Damage = 0;
        Speed = 0f;
    }

    public void Setup(Vector2 pos, Vector2 dir, int dam, float spd) {
        transform.position = pos;
        Setup(dir, dam, spd);
    }

    private void Setup(Vector2 dir, int dam, float spd) {
        MoveDirection = dir.normalized;
        Damage = dam;
        Speed = spd;

        // Aims the sprite's up axis along dir, using a point one unit away.
        Helper.LookAt2D(gameObject, (Vector2)transform.position + dir);
    }
}

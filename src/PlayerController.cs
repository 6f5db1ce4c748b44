/*
 * Turns input into calls on the sibling PlayerVehicle and PlayerWeapon each unpaused frame.
 */
using Assets.Scripts;
using UnityEngine;

public class PlayerController : MonoBehaviour {

    private PlayerVehicle _pv;
    private PlayerWeapon _pw;

    private void Awake() {
        if (_pv == null) {
            _pv = GetComponent<PlayerVehicle>();
        }

        if (_pw == null) {
            _pw = GetComponent<PlayerWeapon>();
        }
    }

    private void Update() {
        if (GameManager.Paused) {
            return;
        }

        CheckMovementInput();
        CheckFireInput();
    }

    private void CheckMovementInput() {
        Vector2 dir = Vector2.zero;

        // Mobile support
        float accX = Input.acceleration.x;
        // Tilt under 0.1 either way is ignored; larger tilt is scaled by 2.4 and capped at 1.
        // Example: 0.3 gives 0.72, and 0.5 gives 1.2, capped to 1. Adding keys can push the total
        // past 1, which Move normalizes.
        if (accX > 0.1f || accX < -0.1f) {
            Vector2 applyAccDir = new Vector2(accX, 0f);
            applyAccDir *= 2.4f;
            if (applyAccDir.magnitude > 1f) {
                applyAccDir.Normalize();
            }
            dir += applyAccDir;
        }

        bool leftButton =   Input.GetKey(KeyCode.LeftArrow) || 
                            Input.GetKey(KeyCode.A);
        bool rightButton =  Input.GetKey(KeyCode.RightArrow) ||
                            Input.GetKey(KeyCode.D);
        if (leftButton) {
            dir += Vector2.left;
        }
        if (rightButton) {
            dir += Vector2.right;
        }
        
        _pv.Move(dir);
    }

    private void CheckFireInput() {
        // Any touch, the left mouse button, or up, W or Space fires straight up on every frame it
        // is held.
        if (Input.touchCount > 0 ||
            Input.GetMouseButton(0) ||
            Input.GetKey(KeyCode.UpArrow) ||
            Input.GetKey(KeyCode.W) ||
            Input.GetKey(KeyCode.Space)) {
            _pw.Fire(Vector2.up);
        }
    }
}

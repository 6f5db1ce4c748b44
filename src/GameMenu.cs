/*
 * Drives the in-game canvas. For each game state it switches which of the ready, play, end and
 * menu panels is shown. It mirrors health and shields as rows of icons, and heat buildup as a
 * meter scale. The icon methods take counts and the meter takes a 0 to 1 fraction. The two buttons
 * either load scene index 0 or ask the GameManager to go back to the Ready state.
 */
using Assets.Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameMenu : MonoBehaviour {

    public Image HeathBuildupImage;

    public GameObject ReadyUI;
    public GameObject PlayUI;
    public GameObject EndUI;
    public GameObject MenuUI;

    public GameObject PlayPauseObject;

    public Text ScoreText;
    public Text HighScoreText;

    public Transform HealthHolder;
    public Transform ShieldHolder;

    private PlayerWeapon _pw;

    private void Start() {
        if (_pw == null) {
            _pw = FindObjectOfType<PlayerWeapon>();
        }
    }

    public void SetMenuState (GameManager.GameState newState) {
        switch (newState) {
            case GameManager.GameState.Ready:

                ReadyUI.SetActive(true);
                PlayUI.SetActive(false);
                EndUI.SetActive(false);
                MenuUI.SetActive(false);

                break;

            case GameManager.GameState.Play:

                ReadyUI.SetActive(false);
                PlayUI.SetActive(true);
                EndUI.SetActive(false);
                MenuUI.SetActive(false);

                break;

            case GameManager.GameState.End:
                ReadyUI.SetActive(false);
                PlayUI.SetActive(false);
                EndUI.SetActive(true);
                MenuUI.SetActive(false);
                break;

            // Menu only turns its own panel on and leaves the other three as they were, so it lays
            // over the current screen.
            case GameManager.GameState.Menu:
                MenuUI.SetActive(true);

                break;

            default:
                SetMenuState(GameManager.GameState.Ready);
                break;
        }
    }

    /// <summary>
    /// Shows the first amount children of ShieldHolder and hides the rest. Example: amount 2 with 3
    /// icons shows children 0 and 1; zero or a negative amount hides all.
    /// </summary>
    public void SetShields (int amount) {
        if (ShieldHolder == null) {
            return;
        }

        int c = ShieldHolder.childCount;

        for (int i = 0; i < c; i++) {
            Transform t = ShieldHolder.GetChild(i);
            if (t != null) {
                t.gameObject.SetActive(amount > i);
            }            
        }
    }

    public void SetHealth (int amount) {
        if (HealthHolder == null) {
            return;
        }

        int c = HealthHolder.childCount;

        for (int i = 0; i < c; i++) {
            Transform t = HealthHolder.GetChild(i);
            if (t != null) {
                t.gameObject.SetActive(amount > i);
            }
        }
    }

    public void SetHeatBuildupMeter (float percent) {
        // Values at or below 0.01 snap to an empty bar; the fraction becomes the image's x scale,
        // so 0.5 draws it at half width.
        if (percent <= 0.01f) {
            percent = 0f;
        }

        HeathBuildupImage.rectTransform.localScale = new Vector3(percent, 1, 1);
    }

    public void Button_Quit() {
        SceneManager.LoadScene(0);
    }

    public void Button_Retry() {
        GameManager.Instance.SetGameState(GameManager.GameState.Ready);
    }
}

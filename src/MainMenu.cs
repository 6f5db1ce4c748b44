/*
 * Runs the title screen as two states: an intro with a shrinking title and a scrolling text plane,
 * then the main menu with three subpanels. Awake applies the starting state, derives the scroll
 * direction from the plane's tilt and starts the music loop. Start pulls the text back along that
 * direction. The intro ends on a click, when the countdown runs out, or once the text passes z
 * 300. The buttons switch subpanels, load the game scene or quit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour {

    public enum MenuState {
        Intro,
        Main
    }

    public enum SubMenuState {
        Main,
        About,
        Credits
    }

    private const string _gameSceneName = "MainGame";

    public MenuState InitialMenuState;

    public GameObject IntroObject;
    public Transform IntroTitle;
    public Transform IntroScroll;
    public GameObject MainMenuObject;
    public GameObject SubMainObject;
    public GameObject SubAboutObject;
    public GameObject SubCreditsObject;

    private MenuState _ms;
    
    [Range(0, 2)]
    public float IntroTitleScaleFactor = 1f;
    [Range(0, 2)]
    public float IntroTextScrollFactor = 1f;

    private Vector3 _introScrollTextDir = Vector3.zero;
    /// <summary>
    /// Seconds before the intro ends by itself.
    /// </summary>
    private float _autoSkipIntroCounter = 50f;

    private void Awake() {
        SetMenuState(InitialMenuState);

        // The direction (0, cos x, sin x) runs along the tilted plane's local up. Example: a 60
        // degree tilt gives roughly (0, 0.5, 0.87), so the text climbs and recedes into the scene.
        float introScrollTextXRot = IntroScroll.rotation.eulerAngles.x * Mathf.Deg2Rad;

        _introScrollTextDir = new Vector3(0, Mathf.Cos(introScrollTextXRot), Mathf.Sin(introScrollTextXRot));
        _introScrollTextDir.Normalize();

        MusicManager.Instance.StartNewMusicLoop();
    }

    private void Start() {
        // Starting the text 10 units back along its scroll direction gives it that distance to
        // travel before it reaches its placed position.
        IntroScroll.position -= _introScrollTextDir * 10;
    }

    private void Update() {
        switch(_ms) {
            case MenuState.Intro:
                TickIntro();
                break;

            case MenuState.Main:
                TickMainMenu();
                break;

            default:
                Debug.LogError("Unhandled menu state! Setting menu state to 'Main' ...");
                SetMenuState(MenuState.Main);
                break;
        }
    }

    private void TickIntro() {
        if (Input.GetMouseButtonDown(0)) {
            SetMenuState(MenuState.Main);
        }
        else {
            _autoSkipIntroCounter -= Time.deltaTime;
            if (_autoSkipIntroCounter <= 0) {
                SetMenuState(MenuState.Main);
            }
        }

        // The text still moves this frame even when a state switch happened above.
        IntroScroll.position += _introScrollTextDir * Time.deltaTime * IntroTextScrollFactor;

        if (IntroScroll.position.z > 300f) {
            SetMenuState(MenuState.Main);
        }

        // The title shrinks by IntroTitleScaleFactor per second; at factor 1 and scale 1 it is
        // hidden after about a second.
        float currentScale = IntroTitle.transform.localScale.x;
        if (currentScale > 0) {
            currentScale -= Time.deltaTime * IntroTitleScaleFactor;
            IntroTitle.transform.localScale = new Vector3(currentScale, currentScale, 1);
        }else {
            IntroTitle.gameObject.SetActive(false);
        }
    }

    public void ReturnToMainMenuMain() {
        // From the intro this jumps to the main menu, which also resets the subpanel; already in
        // the main menu, only the subpanel goes back to its main page.
        if (_ms != MenuState.Main) {
            SetMenuState(MenuState.Main);
        }else {
            SetSubMenuState(SubMenuState.Main);
        }
    }

    private void TickMainMenu() {
        // Nothing to do here
    }

    public void SetMenuState (MenuState ms) {
        switch(ms) {
            case MenuState.Intro:
                IntroObject.SetActive(true);
                MainMenuObject.SetActive(false);

                break;

            case MenuState.Main:
                IntroObject.SetActive(false);
                MainMenuObject.SetActive(true);

                SetSubMenuState(SubMenuState.Main);

                break;

            default:
                SetMenuState(MenuState.Main);
                return;                
        }

        // Only reached for handled states, so an unknown value is never stored.
        _ms = ms;
    }

    public void SetSubMenuState (SubMenuState sms) {
        switch (sms) {
            case SubMenuState.Main:
                SubMainObject.SetActive(true);
                SubAboutObject.SetActive(false);
                SubCreditsObject.SetActive(false);
                break;

            case SubMenuState.About:
                SubMainObject.SetActive(false);
                SubAboutObject.SetActive(true);
                SubCreditsObject.SetActive(false);
                break;

            case SubMenuState.Credits:
                SubMainObject.SetActive(false);
                SubAboutObject.SetActive(false);
                SubCreditsObject.SetActive(true);

                break;

            default:

                SetSubMenuState(SubMenuState.Main);

                return;
        }        
    }

    public void Button_Play() {
        SceneManager.LoadScene(_gameSceneName);
    }

    public void Button_About() {
        SetSubMenuState(SubMenuState.About);
    }

    public void Button_Credits() {
        SetSubMenuState(SubMenuState.Credits);
    }

    public void Button_Quit() {
        Application.Quit();
    }
}

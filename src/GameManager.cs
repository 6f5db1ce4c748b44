using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Manages everything across the game
/// </summary>
public class GameManager : MonoBehaviour
{
    // All of the game states
    // Ready - The state of the game when it is waiting for the user to press a key to begin
    // Play - The game is playing
    // End - The game is over
    public enum GameState { Ready, Play, End, Menu };

    // Properities
    public static GameMenu CanvasScript;
    public static PlayerVehicle PlayerVehicle;
    public static PlayerWeapon PlayerWeapon;
    public static PlayerBase PlayerBase;
    public static EnemyManager EnemyManager;

    // ======================================================
    private int _playerScore;
    private static Rect _gameBoundBox;

    // Game state variable
    private GameState _gameState;

    private static GameManager _instance = null;

    /// <summary>
    /// The single instance of the GameManager, found in the scene or loaded from resources
    /// </summary>
    public static GameManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // Looks in the scene first, then a prefab named "GameManager" under Resources.
                _instance = FindObjectOfType<GameManager>();
                if (_instance == null)
                {
                    // Resources.Load returns the prefab asset, so it is instantiated first.
                    _instance = (Instantiate(Resources.Load("GameManager")) as GameObject).GetComponent<GameManager>();
                    _instance.gameObject.name = "[Singleton] GameManager";
                    _instance.transform.position = Vector3.zero;
                    _instance.transform.rotation = Quaternion.identity;
                    Debug.Log(string.Format("[Singleton] An instance of '{0}' was created as '{1}'.", typeof(GameManager), _instance.name));
                }
            }

            return _instance;
        }
    }

    private int _highScore
    {
        get
        {
            // Without a stored value the high score reads as 0.
            return PlayerPrefs.HasKey("highscore") ? PlayerPrefs.GetInt("highscore") : 0;
        }

        set
        {
            PlayerPrefs.SetInt("highscore", value);
        }
    }

    /// <summary>
    /// Initalized the GameManager class
    /// </summary>
    private void Awake()
    {
        Paused = false;

        Camera cam = Camera.main;
        // Screen size in world units at the camera's distance from z = 0; other scripts read these
        // statics, so this must run before their Start.
        ScreenHeight = CameraUtils.FrustumHeightAtDistance(Mathf.Abs(cam.transform.position.z), cam.fieldOfView);
        ScreenWidth = ScreenHeight * cam.aspect;

        _gameBoundBox.position = Vector2.zero;
        _gameBoundBox.size = new Vector2(ScreenWidth, ScreenHeight);
        Debug.Log($"Game dimentions: {Mathf.RoundToInt(ScreenWidth)}x{Mathf.RoundToInt(ScreenHeight)} ({ScreenWidth}x{ScreenHeight})");

        // Must come before the lines below, which use PlayerVehicle and call SetGameState.
        InitializeScriptReferences();

        // Make sure the vehicle is disabled
        PlayerVehicle.gameObject.SetActive(false);

        // Set the game state to ready, because it is
        SetGameState(GameState.Ready);
    }

    private void Update()
    {
        // Handle Game State
        switch (_gameState)
        {
            case GameState.Ready:
                // Any touch, left click or Space starts a round.
                if (Input.touchCount > 0 || Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space))
                    SetGameState(GameState.Play);
                break;

            case GameState.Play:
                if (Input.GetKeyDown(KeyCode.Menu) || Input.GetKeyDown(KeyCode.P))
                {
                    Paused = !Paused;
                    CanvasScript.PlayPauseObject.SetActive(Paused);
                }
                break;

            case GameState.End:
                break;

            case GameState.Menu:
                if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Escape))
                    SceneManager.LoadScene(0);
                break;

            default:
                Debug.LogError("Incorrect game state! Resetting to 'Menu'.");
                _gameState = GameState.Menu;
                break;
        }
    }

    /// <summary>
    /// Sets the game state
    /// </summary>
    /// <param name="newState">The new game state</param>
    public void SetGameState(GameState newState)
    {
        GameState prevState = _gameState;
        switch (newState)
        {
            case GameState.Ready:
                // Skipped when already Ready, so repeated calls do not clear the round again.
                if (prevState != newState)
                {
                    // Pause the game
                    Paused = true;

                    // Disable all enemies
                    EnemyManager.DisableAllEnemies();

                    // Reset the weapon (clears projectiles)
                    PlayerWeapon.Reset();

                    // Reset health values
                    CanvasScript.SetHealth(0);
                    CanvasScript.SetShields(0);
                    CanvasScript.SetHeatBuildupMeter(0f);
                }
                break;

            case GameState.Play:
                // Paused is cleared before the resets so the round starts running at once.
                Paused = false;
                CanvasScript.PlayPauseObject.SetActive(Paused);

                ResetScore();

                // Reset all enemies
                EnemyManager.Reset();

                // Reset player base values
                PlayerBase.Reset();

                // Reset player vehicle values
                PlayerVehicle.Reset();

                // Reset player weapon values
                PlayerWeapon.Reset();

                // Turn on the player
                PlayerVehicle.gameObject.SetActive(true);
                break;

            case GameState.End:
                Paused = true;

                // Only a strictly higher score is saved; a tie keeps the old record.
                if (_playerScore > _highScore)
                {
                    _highScore = _playerScore;

                    AudioManager.Instance.PlayAudioClip(AudioManager.AudioClips.Impressive);
                }
                else
                {
                    AudioManager.Instance.PlayAudioClip(AudioManager.AudioClips.NoOneToStopUsNow);
                }

                CanvasScript.HighScoreText.text = _highScore.ToString();
                CanvasScript.ScoreText.text = _playerScore.ToString();
                Paused = true;
                break;

            case GameState.Menu:
                Paused = true;
                break;

            default:
                // Unknown states fall back to Ready and return early, so the canvas and _gameState
                // are set only by that inner call.
                SetGameState(GameState.Ready);
                Debug.LogWarning("[GameManager] Illegal game state value was passed!");
                return;
        }

        // Update the menu canvas for the new state
        CanvasScript.SetMenuState(newState);

        // Seta the new state
        _gameState = newState;
    }

    public GameState GetState()
    {
        return _gameState;
    }

    public static bool IsPositionInGameView(Vector2 pos, float buffer = 0)
    {
        float hsw = HalfScreenWidth;
        float hsh = HalfScreenHeight;

        // Returns true when the point, widened by buffer, lies outside the view, despite the name.
        // With half width 5 and buffer 1, x = 6.5 counts as outside.
        return pos.x - buffer > hsw || pos.x + buffer < -hsw || pos.y - buffer > hsh || pos.y + buffer < -hsh;
    }

    private void InitializeScriptReferences()
    {
        // Canvas Script
        if (CanvasScript == null)
        {
            CanvasScript = FindObjectOfType<GameMenu>();
            if (CanvasScript != null)
                Debug.Log("[GameManager] The CanvasScript was automatically retreived.");
            else
                Debug.LogWarning("[GameManager] The CanvasScript is NULL and could not be found!");
        }

        // Player GameObject (Player Vehicle and Weapon)
        if (PlayerVehicle == null || PlayerWeapon == null)
        {
            // Vehicle and weapon are read from the same object tagged "Player"; if no such object
            // exists the GetComponent calls throw.
            GameObject playerGo = GameObject.FindGameObjectWithTag("Player");

            // Player vehicle
            if (PlayerVehicle == null)
            {
                PlayerVehicle = playerGo.GetComponent<PlayerVehicle>();
                if (PlayerVehicle != null)
                    Debug.Log("[GameManager] The PlayerVehicle was automatically retreived.");
                else
                    Debug.LogWarning("[GameManager] The PlayerVehicle is NULL and could not be found!");
            }

            // Player weapon
            if (PlayerWeapon == null)
            {
                PlayerWeapon = playerGo.GetComponent<PlayerWeapon>();

                if (PlayerWeapon != null)
                    Debug.Log("[GameManager] The PlayerWeapon was automatically retreived.");
                else
                    Debug.LogWarning("[GameManager] The PlayerWeapon is NULL and could not be found!");
            }
        }

        // Player Base
        if (PlayerBase == null)
        {
            PlayerBase = FindObjectOfType<PlayerBase>();
            if (PlayerBase != null)
                Debug.Log("[GameManager] The PlayerBase was automatically retreived.");
            else
                Debug.LogWarning("[GameManager] The PlayerBase is NULL and could not be found!");
        }

        // Enemy Manager
        if (EnemyManager == null)
        {
            EnemyManager = FindObjectOfType<EnemyManager>();
            if (EnemyManager != null)
                Debug.Log("[GameManager] The EnemyManager was automatically retreived.");
            else
                Debug.LogWarning("[GameManager] The EnemyManager is NULL and could not be found!");
        }
    }

    /// <summary>
    /// Increases player score by some amount
    /// </summary>
    /// <param name="add">How much to increase by</param>
    public void AddScore(int add)
    {
        _playerScore += add;
    }

    /// <summary>
    /// Sets score back to zero
    /// </summary>
    private void ResetScore()
    {
        _playerScore = 0;
    }

    /// <summary>
    /// Static so any script can check the pause without an instance; Awake clears it on each scene
    /// load.
    /// </summary>
    public static bool Paused { get; set; }
    public static float ScreenHeight { get; private set; }
    public static float ScreenWidth { get; private set; }
    public static float HalfScreenWidth { get { return ScreenWidth / 2f; } }
    public static float HalfScreenHeight { get { return ScreenHeight / 2f; } }

    public static Rect GameBoundBox
    {
        get { return _gameBoundBox; }
        private set { _gameBoundBox = value; }
    }
}

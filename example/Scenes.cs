/*
 * Builds the game's content in code. Register adds the two scenes and three prefab resources. Each
 * builder creates one scene's camera, UI, player, base and enemy setup when Engine.LoadScene runs
 * it. LoadScene then wakes the new scene's behaviours after the builder returns. Small helpers
 * make child objects, laser and enemy prefabs, waves and squads; each prefab is built once and
 * kept in a field of the component that uses it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The project's scenes, their prefabs and resources, built in code as the engine would load them
/// (engine scene files are not written). Sprites and sounds are blank placeholders.
/// </summary>
public static class Scenes {
    /// <summary>
    /// Registration order sets the build index: MainMenu becomes scene 0 and MainGame scene 1, the
    /// indexes that SceneManager.LoadScene(int) takes. The three prefabs below are assets from
    /// Engine.Prefab, reached through Resources.Load under the names given here.
    /// </summary>
    public static void Register() {
        Engine.RegisterScene("MainMenu", BuildMainMenu);
        Engine.RegisterScene("MainGame", BuildMainGame);

        GameObject music = Engine.Prefab("MusicManager");
        music.AddComponent<AudioSource>().playOnAwake = false;
        // Tracks keep this order. In this engine, each clip's length in seconds is how long
        // AudioSource.isPlaying stays true after Play.
        music.AddComponent<MusicManager>().Tracks = new[] {
            new AudioClip("Opening theme", 20f), new AudioClip("Battle", 30f), new AudioClip("Pursuit", 25f)
        };
        Engine.RegisterResource("MusicManager", music);

        AudioManager sounds = Engine.Prefab("AudioManager").AddComponent<AudioManager>();
        // Every public AudioClip field of AudioManager gets a one-second clip named after the
        // field, so a clip field added to AudioManager is filled without changing this code.
        foreach (var clip in typeof(AudioManager).GetFields().Where(f => f.FieldType == typeof(AudioClip))) {
            clip.SetValue(sounds, new AudioClip(clip.Name, 1f));
        }
        Engine.RegisterResource("AudioManager", sounds.gameObject);

        GameObject explosion = Engine.Prefab("Explosion");
        explosion.AddComponent<SpriteRenderer>();
        EffectManager effects = Engine.Prefab("EffectManager").AddComponent<EffectManager>();
        // Explosion points at the Animator on the separate Explosion prefab, which is not
        // registered itself. It lies outside the EffectManager tree, so a clone of EffectManager
        // keeps pointing at this same prefab.
        effects.Explosion = explosion.AddComponent<Animator>();
        Engine.RegisterResource("EffectManager", effects.gameObject);
    }

    private static void BuildMainMenu() {
        BuildCamera();

        MainMenu menu = new GameObject("MainMenu").AddComponent<MainMenu>();
        menu.InitialMenuState = MainMenu.MenuState.Intro;
        menu.IntroObject = new GameObject("IntroObject");
        menu.IntroTitle = Child("IntroTitle", menu.IntroObject, "SPACE SHOOTER").transform;
        menu.IntroScroll = Child("IntroScroll", menu.IntroObject, "The enemy fleet is coming. Only you stand between it and the base.").transform;
        menu.IntroScroll.rotation = Quaternion.Euler(60, 0, 0);
        menu.MainMenuObject = new GameObject("MainMenuObject");
        // The four sub-menus are children of MainMenuObject; Host's look skips an inactive object
        // together with all its children.
        menu.SubMainObject = Child("Main", menu.MainMenuObject, "Play | About | Credits | Quit");
        menu.SubAboutObject = Child("About", menu.MainMenuObject, "Shoot down the enemy ships before they reach your base.");
        menu.SubCreditsObject = Child("Credits", menu.MainMenuObject, "Credits: the game's scripts, run on a stand-in engine.");
    }

    private static void BuildMainGame() {
        BuildCamera();
        new GameObject("GameManager").AddComponent<GameManager>();

        GameMenu canvas = new GameObject("Canvas").AddComponent<GameMenu>();
        // ReadyUI, PlayUI, EndUI and MenuUI are siblings under Canvas, while the health and shield
        // icons, heat meter and pause label sit under PlayUI.
        canvas.ReadyUI = Child("ReadyUI", canvas.gameObject, "Press Space, click or touch to start");
        canvas.PlayUI = Child("PlayUI", canvas.gameObject);
        canvas.HealthHolder = Child("HealthHolder", canvas.PlayUI).transform;
        canvas.ShieldHolder = Child("ShieldHolder", canvas.PlayUI).transform;
        // This gives five children "Health 1" to "Health 5" and, since shields are added only
        // while i is at most 3, three children "Shield 1" to "Shield 3".
        for (int i = 1; i <= 5; i++) {
            Child("Health " + i, canvas.HealthHolder.gameObject);
            if (i <= 3) {
                Child("Shield " + i, canvas.ShieldHolder.gameObject);
            }
        }
        canvas.HeathBuildupImage = Child("HeatMeter", canvas.PlayUI).AddComponent<Image>();
        canvas.PlayPauseObject = Child("PlayPauseObject", canvas.PlayUI, "Paused");
        canvas.EndUI = Child("EndUI", canvas.gameObject, "Game over: Retry or Quit");
        // Score and HighScore get the starting text "0" so that they carry a Text. Child adds none
        // when text is null, and GetComponent<Text>() would then find nothing.
        canvas.ScoreText = Child("Score", canvas.EndUI, "0").GetComponent<Text>();
        canvas.HighScoreText = Child("HighScore", canvas.EndUI, "0").GetComponent<Text>();
        canvas.MenuUI = Child("MenuUI", canvas.gameObject, "Return or Escape: main menu");

        var player = new GameObject("Player") { tag = "Player", layer = LayerMask.NameToLayer("Player") };
        // The player starts low on the screen: y is -4.5 while the camera sits at (0, 0, -10).
        player.transform.position = new Vector3(0, -4.5f, 0);
        player.AddComponent<Health>();
        player.AddComponent<CircleCollider2D>().radius = 0.5f;
        // BoundingBox is a 1 by 1 rectangle whose position stays at the default (0, 0).
        player.AddComponent<PlayerVehicle>().BoundingBox = new Rect { size = new Vector2(1f, 1f) };
        PlayerWeapon weapon = player.AddComponent<PlayerWeapon>();
        // Player lasers hit only the Enemy layer; the enemy laser below uses the Player layer
        // instead.
        weapon.ProjectilePrefab = LaserPrefab("PlayerLaser", "Enemy");
        weapon.RelativeSpawnPoint = new Vector2(0, 0.6f);
        player.AddComponent<PlayerController>();
        Child("ShieldSprite", player).AddComponent<SpriteRenderer>();

        var playerBase = new GameObject("PlayerBase");
        playerBase.AddComponent<Health>();
        // A one-bit mask for the Enemy layer: if NameToLayer gave 8, the mask would be 1 << 8 =
        // 256.
        playerBase.AddComponent<PlayerBase>().EnemyLayerMask = 1 << LayerMask.NameToLayer("Enemy");

        var enemies = new GameObject("EnemyManager");
        EnemyManager em = enemies.AddComponent<EnemyManager>();
        em.LaserPrefab = LaserPrefab("EnemyLaser", "Player");
        // Arguments are health, speed and collider radius. A TieFighter has 10 health, speed 2.5
        // and radius 0.5, so its explosion radius is 1.
        em.TieFighterPrefab = EnemyPrefab("TieFighter", 10, 2.5f, 0.5f);
        em.TieInterceptorPrefab = EnemyPrefab("TieInterceptor", 5, 3.5f, 0.4f);
        em.StarDestroyerPrefab = EnemyPrefab("StarDestroyer", 40, 1.2f, 1f);
        // Settings beyond the four arguments are changed on the returned prefab; fields not set
        // here keep BasicEnemy's own values.
        em.StarDestroyerPrefab.DamageToBase = 2;
        em.StarDestroyerPrefab.ExplosionEffectCount = 5;
        em.DeathStarPrefab = EnemyPrefab("DeathStar", 200, 1f, 2f);
        em.DeathStarPrefab.DamageToBase = 5;
        em.DeathStarPrefab.FireDelay = 1f;
        em.DeathStarPrefab.ProjectileSpeed = 6f;
        // The DeathStar's radius of 2 gives an explosion radius of 4, and its shots start 2.2
        // below its centre, just outside that collider.
        em.DeathStarPrefab.RelativeProjectileSpawn = new Vector2(0, -2.2f);
        em.DeathStarPrefab.ExplosionEffectCount = 20;

        // There are four waves, and the first argument of Wave sets SpawnInOrder. Squad's count
        // defaults to 1, so each formation, the StarDestroyer and the DeathStar are squads of one.
        enemies.AddComponent<WaveManager>().Waves = new[] {
            Wave(true, Squad(BasicEnemy.EnemyType.TieFighter, BasicEnemy.AiType.Straight, 3),
                Squad(BasicEnemy.EnemyType.TieIntercepter, BasicEnemy.AiType.Zigzag, 2)),
            Wave(false, Squad(BasicEnemy.EnemyType.TieFighter_Formation_V, BasicEnemy.AiType.Straight),
                Squad(BasicEnemy.EnemyType.TieIntercepter, BasicEnemy.AiType.Kamikaze, 2),
                Squad(BasicEnemy.EnemyType.TieFighter, BasicEnemy.AiType.Dodger, 2)),
            Wave(false, Squad(BasicEnemy.EnemyType.TieIntercepter_Formation_O, BasicEnemy.AiType.Straight),
                Squad(BasicEnemy.EnemyType.StarDestroyer, BasicEnemy.AiType.SideToSide)),
            Wave(true, Squad(BasicEnemy.EnemyType.DeathStar, BasicEnemy.AiType.Boss)),
        };
    }

    private static void BuildCamera() {
        // The MainCamera tag is what Camera.main looks for. Each scene builds its own camera, and
        // LoadScene destroys the old one unless it was kept.
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.transform.position = new Vector3(0, 0, -10);
        Camera camera = cam.AddComponent<Camera>();
        camera.fieldOfView = 60f;
        camera.aspect = 16f / 9f;
    }

    /// <summary>A new object in the scene under the parent, with a Text when one is given.</summary>
    private static GameObject Child(string name, GameObject parent, string text = null) {
        var go = new GameObject(name);
        // Parenting goes through the transforms, so the child appears under its parent in look and
        // not among Engine.Roots.
        go.transform.SetParent(parent.transform);
        if (text != null) {
            go.AddComponent<Text>().text = text;
        }
        return go;
    }

    /// <summary>
    /// Builds a laser prefab with a small collider of radius 0.05; HitLayers is a one-bit mask for
    /// the layer named hitLayer.
    /// </summary>
    private static Laser LaserPrefab(string name, string hitLayer) {
        GameObject go = Engine.Prefab(name);
        go.AddComponent<CircleCollider2D>().radius = 0.05f;
        go.AddComponent<SpriteRenderer>();
        Laser laser = go.AddComponent<Laser>();
        laser.HitLayers = 1 << LayerMask.NameToLayer(hitLayer);
        return laser;
    }

    /// <summary>
    /// Builds an enemy prefab on the Enemy layer, with its renderer on a child prefab object named
    /// "Sprite". ExplosionEffectRadius is twice the collider radius.
    /// </summary>
    private static BasicEnemy EnemyPrefab(string name, int health, float speed, float radius) {
        GameObject go = Engine.Prefab(name);
        go.layer = LayerMask.NameToLayer("Enemy");
        go.AddComponent<Health>();
        go.AddComponent<CircleCollider2D>().radius = radius;
        BasicEnemy enemy = go.AddComponent<BasicEnemy>();
        enemy.InitialHealth = health;
        enemy.Speed = speed;
        enemy.ExplosionEffectRadius = radius * 2;
        Engine.Prefab("Sprite", go).AddComponent<SpriteRenderer>();
        return enemy;
    }

    private static Wave Wave(bool inOrder, params WaveSquad[] squads) => new Wave { SpawnInOrder = inOrder, Squads = squads };

    private static WaveSquad Squad(BasicEnemy.EnemyType type, BasicEnemy.AiType ai, int count = 1) =>
        new WaveSquad { EnemyType = type, AiType = ai, Count = count };
}

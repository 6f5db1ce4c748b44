/*
 * Drives the game scene through scripted input and button clicks, then checks state, positions,
 * health, HUD and logged output. `StartRound` and `Spawn` set up a controlled field by stopping
 * waves and isolating single enemies. `ActiveLasers` and `ActivePips` read the scene back through
 * the engine's object queries. The frame counts in the tests line up with 60 frames a second: for
 * example, 175 + 5 frames is the 3 s wait in the wave test's name, and 11 + 1 frames is the 0.2 s
 * ramming gap. Several tests lean on fixed numbers such as a ship shield of 3, a base with 5
 * lives, and scores of 100 for a fighter and 400 for a star destroyer.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using EnemyType = BasicEnemy.EnemyType;
using AiType = BasicEnemy.AiType;

/// <summary>Jobs 5-18: the game scene, played as typed input and button clicks play it.</summary>
public class GameTests : SceneTest {
    public GameTests() : base(1) { }

    private static GameManager Game => GameManager.Instance;
    private static GameMenu Hud => GameManager.CanvasScript;
    private static PlayerVehicle Ship => GameManager.PlayerVehicle;
    private static EnemyManager Enemies => GameManager.EnemyManager;
    private static float Hsw => GameManager.HalfScreenWidth;
    private static float Hsh => GameManager.HalfScreenHeight;

    /// <summary>Starts a round; with quiet, the waves stay away.</summary>
    private static void StartRound(bool quiet = true) {
        // The trailing empty frame lets the state change settle. Stopping the WaveManager's
        // coroutines keeps waves from adding enemies, which would break the exact counts and the
        // `Single` calls below.
        Run("1 Space", "1");
        if (quiet) {
            Enemies.GetComponent<WaveManager>().StopAllCoroutines();
        }
    }

    private static BasicEnemy Spawn(EnemyType type, Vector2 at, AiType ai = AiType.Straight) {
        // Takes the difference of the active enemies before and after the spawn, so `Single`
        // throws unless exactly one new enemy appeared. That means formation types cannot go
        // through this helper.
        var before = Enemies.GetAllActiveBasicEnemies();
        Enemies.SpawnEnemy(type, ai);
        BasicEnemy enemy = Enemies.GetAllActiveBasicEnemies().Except(before).Single();
        enemy.transform.position = at;
        return enemy;
    }

    /// <summary>The active lasers that hit the layer: "Enemy" for the ship's, "Player" for the enemies'.</summary>
    private static Laser[] ActiveLasers(string hits) =>
        UnityEngine.Object.FindObjectsOfType<Laser>().Where(l => l.HitLayers == 1 << LayerMask.NameToLayer(hits)).ToArray();

    /// <summary>
    /// Counts children by `activeSelf`, so the holder's own active state does not affect the
    /// result.
    /// </summary>
    private static int ActivePips(Transform holder) =>
        Enumerable.Range(0, holder.childCount).Count(i => holder.GetChild(i).gameObject.activeSelf);

    [Fact]
    public void Round_StartsOnSpace_PausesOnP_EndsWhenTheShipDies_AndRetryReturnsToReady() {
        Assert.Equal(GameManager.GameState.Ready, Game.GetState());
        Assert.True(Hud.ReadyUI.activeSelf);
        Assert.False(Ship.gameObject.activeSelf);

        StartRound();
        Assert.Equal(GameManager.GameState.Play, Game.GetState());
        Assert.True(Hud.PlayUI.activeSelf && !Hud.ReadyUI.activeSelf);
        Assert.True(Ship.gameObject.activeSelf);

        BasicEnemy enemy = Spawn(EnemyType.TieFighter, new Vector2(0, 3));
        Run("1 P", "30 P");
        Assert.True(GameManager.Paused);
        Assert.True(Hud.PlayPauseObject.activeSelf);
        // While paused the enemy has not moved from its spawn height.
        Assert.Equal(3f, enemy.transform.position.y);
        Run("1", "1 Menu", "10");
        Assert.False(Hud.PlayPauseObject.activeSelf);
        Assert.True(enemy.transform.position.y < 3f);

        // Four damage takes the ship from a full round to the End state; later tests use the same
        // amount for that reason.
        Ship.Health.Damage(4);
        Assert.Equal(GameManager.GameState.End, Game.GetState());
        Assert.True(Hud.EndUI.activeSelf && !Hud.PlayUI.activeSelf);
        Assert.False(Ship.gameObject.activeSelf);
        Run("click Button_Retry");
        Assert.Equal(GameManager.GameState.Ready, Game.GetState());
        Assert.True(Hud.ReadyUI.activeSelf);
        // Retry clears the field, so enemies left from the round are turned off.
        Assert.False(enemy.gameObject.activeSelf);
        Run("1 Mouse0");
        Assert.Equal(GameManager.GameState.Play, Game.GetState());
    }

    [Fact]
    public void QuitButton_AndReturnInTheMenuState_LoadScene0() {
        StartRound();
        Run("click Button_Quit", "1");
        Assert.Equal("MainMenu", Engine.SceneName);

        Run("click Button_Play", "1");
        Assert.Equal("MainGame", Engine.SceneName);
        Game.SetGameState(GameManager.GameState.Menu);
        Assert.True(Hud.MenuUI.activeSelf);
        Run("1 Return");
        Assert.Equal("MainMenu", Engine.SceneName);
    }

    [Fact]
    public void Ship_MovesOnKeysAndTilt_PinnedInsideTheScreen_FasterWithEachEngineTier() {
        StartRound();
        Transform ship = Ship.transform;
        Run("30 LeftArrow");
        // 30 frames is 0.5 s, and the ship's speed is the screen width (2 × Hsw) times the base
        // tier bonus 0.8.
        Assert.Equal(-Hsw * 2 * 0.8f * 0.5f, ship.position.x, 2);
        Run("60 A");
        // A further 60 frames overshoots, so the ship is clamped half a unit inside the left edge.
        Assert.Equal(-Hsw + 0.5f, ship.position.x, 3);
        Run("10 Tilt=0.09");
        // A tilt of 0.09 moves nothing, while the 0.25 tilt below moves the ship for 10 frames, a
        // sixth of a second.
        Assert.Equal(-Hsw + 0.5f, ship.position.x, 3);
        Run("10 Tilt=0.25");
        Assert.Equal(-Hsw + 0.5f + Hsw * 1.6f * 0.6f / 6, ship.position.x, 2);
        Run("120 D");
        Assert.Equal(Hsw - 0.5f, ship.position.x, 3);

        // Each tier adds 0.125 to the base bonus of 0.8.
        Assert.Equal(new[] { 0.8f, 0.925f, 1.05f, 1.175f },
            new[] { PlayerVehicle.EngineTier.Base, PlayerVehicle.EngineTier.I, PlayerVehicle.EngineTier.II, PlayerVehicle.EngineTier.III }
                .Select(t => Ship.GetEngineTierBonus(t)));
        for (int i = 0; i < 3; i++) {
            Ship.IncreaseEngineTier();
        }
        // Three increases go from Base to III and log the maximum message once; a fourth is
        // refused with its own message.
        Assert.Equal(1, Count("The maximum engine tier has been reached."));
        Ship.IncreaseEngineTier();
        Assert.Equal(1, Count("Engine tier could not be further increased."));
        Run("6 RightArrow", "6 LeftArrow");
        // The ship starts pinned at the right edge, so the 6 right frames change nothing. The 6
        // left frames (0.1 s) then move it by 2 × Hsw × 1.175 × 0.1.
        Assert.Equal(Hsw - 0.5f - Hsw * 2 * 1.175f * 0.1f, ship.position.x, 2);
    }

    [Fact]
    public void Weapon_FiresEvery175ms_HeatsUp_OverheatsAt100_AndCoolsDown() {
        StartRound();
        PlayerWeapon weapon = GameManager.PlayerWeapon;
        Run("1 Space");
        Assert.Single(ActiveLasers("Enemy"));
        // One shot adds 5 heat.
        Assert.Equal(5f, weapon.CurrentHeat);
        Run("59 UpArrow");
        // 60 frames of holding fire give shots at 0, 175, 350, 525, 700 and 875 ms, which is 6
        // shots × 5 = 30 heat.
        Assert.Equal(30f, weapon.CurrentHeat);
        Assert.Equal(6, Count("plays 'PlayerShot'"));

        Run("160 W");
        Assert.Equal(150f, weapon.CurrentHeat);
        // The heat bar's x scale is heat / 100, so 150 heat gives 1.5.
        Assert.Equal(1.5f, Hud.HeathBuildupImage.rectTransform.localScale.x);
        Assert.Equal(20, Count("plays 'PlayerShot'"));
        Assert.True(Count("Weapon too hot!") > 0);

        Run("18");
        // Heat holds for a while after firing stops, before cooling begins.
        Assert.Equal(150f, weapon.CurrentHeat);
        Run("60");
        Assert.InRange(weapon.CurrentHeat, 45f, 55f);
        Assert.Equal(weapon.CurrentHeat / 100, Hud.HeathBuildupImage.rectTransform.localScale.x);
        // No shot is fired while the weapon is still overheated; the count stays at 20.
        Run("1 Mouse0");
        Assert.Equal(20, Count("plays 'PlayerShot'"));
        Run("40");
        Assert.Equal(0f, weapon.CurrentHeat);
        Run("1 Touch");
        // Touch input also fires once the weapon has cooled to zero.
        Assert.Equal(21, Count("plays 'PlayerShot'"));
    }

    [Fact]
    public void SmartAim_BendsAShotWithin2DegreesOfAnEnemy() {
        StartRound();
        BasicEnemy near = Spawn(EnemyType.StarDestroyer, new Vector2(0.3f, 5f));
        Run("1 Space", "10");
        Laser shot = ActiveLasers("Enemy").Single();
        // The first enemy sits 0.3 units off the line of fire and pulls the shot sideways.
        Assert.True(shot.transform.position.x > 0.02f);
        // Turning it off keeps it from attracting the next shot.
        near.gameObject.SetActive(false);

        Spawn(EnemyType.StarDestroyer, new Vector2(1.5f, 5f));
        Run("15", "1 Space", "1");
        // An enemy 1.5 units to the side is outside the aim cone, so the shot stays at x = 0.
        Assert.Equal(0f, ActiveLasers("Enemy").Last().transform.position.x);
    }

    [Fact]
    public void Lasers_DamageTheFirstHealthOnTheirLayers_AndTurnOffPastTheView() {
        StartRound();
        BasicEnemy enemy = Spawn(EnemyType.TieFighter, new Vector2(0, 1));
        Run("1 Space", "30");
        Assert.Equal(5, enemy.Health.GetHealth());
        Assert.Empty(ActiveLasers("Enemy"));

        // This enemy laser starts at the origin, heading down with 1 damage at speed 8. The enemy
        // moved into its path shows that it passes enemies and hits only the ship, taking the
        // shield from 3 to 2.
        Enemies.FireProjectile(new Vector2(0, 0), Vector2.down, 1, 8f);
        enemy.transform.position = new Vector2(0, -2);
        Run("30");
        Assert.Equal(5, enemy.Health.GetHealth());
        Assert.Equal(2, Ship.Health.GetShield());
        Assert.Empty(ActiveLasers("Player"));

        enemy.gameObject.SetActive(false);
        Run("1 Space", "60");
        // With nothing to hit, the ship's shot is still active after 60 frames and gone after 75,
        // once it has left the view.
        Assert.Single(ActiveLasers("Enemy"));
        Run("15");
        Assert.Empty(ActiveLasers("Enemy"));
    }

    [Fact]
    public void Enemies_FlyByTheirAi() {
        StartRound();
        // Moving the ship to x = 3 gives the kamikaze and the dodger a target to steer toward or
        // away from.
        Ship.transform.position = new Vector2(3, Ship.transform.position.y);
        BasicEnemy straight = Spawn(EnemyType.TieFighter, new Vector2(-6, 4));
        BasicEnemy zigzag = Spawn(EnemyType.TieIntercepter, new Vector2(Hsw - 1.3f, 4), AiType.Zigzag);
        BasicEnemy sideToSide = Spawn(EnemyType.TieIntercepter, new Vector2(-Hsw + 1.3f, 4), AiType.SideToSide);
        sideToSide.ActionDirection = -1;
        BasicEnemy kamikaze = Spawn(EnemyType.TieFighter, new Vector2(8, 4), AiType.Kamikaze);
        BasicEnemy dodger = Spawn(EnemyType.TieFighter, new Vector2(0, 4), AiType.Dodger);
        Run("60");

        Assert.Equal(-6f, straight.transform.position.x);
        // 60 frames at a fighter's speed of 2.5 gives a drop of 2.5 with no sideways motion.
        Assert.Equal(4 - 2.5f, straight.transform.position.y, 3);
        // Starting 1.3 units from an edge, the zigzag and side-to-side enemies turn back inward,
        // reversing `ActionDirection`.
        Assert.True(zigzag.transform.position.x < Hsw - 1.3f && zigzag.ActionDirection == -1);
        Assert.True(sideToSide.transform.position.x > -Hsw + 1.3f && sideToSide.ActionDirection == 1);
        Assert.True(kamikaze.transform.position.x < 8f && kamikaze.transform.position.y < 4);
        Assert.True(dodger.transform.position.x < 0f && dodger.transform.position.y < 4);

        // An enemy 1.1 units past the right edge is turned off on the next frame.
        straight.transform.position = new Vector2(Hsw + 1.1f, 0);
        Run("1");
        Assert.False(straight.gameObject.activeSelf);
    }

    [Fact]
    public void Enemy_FlashesRedWhenHit_AndAtZeroHealthScoresExplodesAndTurnsOff() {
        StartRound();
        BasicEnemy enemy = Spawn(EnemyType.StarDestroyer, new Vector2(0, 4));
        SpriteRenderer sprite = enemy.GetComponentInChildren<SpriteRenderer>();
        Run("15");
        enemy.Health.Damage(1);
        Run("1");
        // One frame after a hit, the green channel drops to near zero (a red tint); 12 frames
        // later it is restored.
        Assert.True(sprite.color.g < 0.1f);
        Run("11");
        Assert.True(sprite.color.g > 0.9f);

        enemy.Health.Damage(100);
        Run("1");
        Assert.False(enemy.gameObject.activeSelf);
        Assert.Equal(1, Count("plays 'BigExplosion'"));
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Animator>());
        Ship.Health.Damage(4);
        // The star destroyer kill scores 400, read from the HUD after the round ends.
        Assert.Equal("400", Hud.ScoreText.text);
    }

    [Fact]
    public void Boss_EntersFromAbove_SettlesAt90PercentOfTheHalfHeight_AndAttacks() {
        StartRound();
        // Large health pools keep the ship and base alive through the 420 frames (7 s) below.
        Ship.Health.Setup(1000);
        GameManager.PlayerBase.GetComponent<Health>().Setup(1000);
        Enemies.SpawnEnemy(EnemyType.DeathStar, AiType.Straight);
        BasicEnemy boss = Enemies.GetAllActiveBasicEnemies().Single();
        // A death star is given boss AI even when Straight is requested.
        Assert.Equal(AiType.Boss, boss.Ai);
        Assert.Equal(Hsh + 5f, boss.transform.position.y);
        Assert.Contains("plays 'DeathStarInRange1m'", Output);

        bool attacked = false;
        for (int i = 0; i < 420; i++) {
            Run("1");
            // Either a laser aimed at the player or a second enemy beside the boss counts as an
            // attack.
            attacked |= ActiveLasers("Player").Length + Enemies.GetAllActiveBasicEnemies().Count > 1;
        }
        Assert.True(attacked);
        Assert.Equal(Hsh * 0.9f, boss.transform.position.y, 1);
    }

    [Fact]
    public void Spawning_PoolsEnemiesAndLasers_PlacesSinglesVsAndOs_AndScalesByDifficulty() {
        Run("1");
        // Pool sizes under the first five children of the enemy manager, built on the first frame.
        Assert.Equal(new[] { 30, 25, 15, 1, 40 }, Enumerable.Range(0, 5).Select(i => Enemies.transform.GetChild(i).childCount));

        Enemies.SpawnEnemy(EnemyType.TieFighter, AiType.Zigzag, 2f);
        BasicEnemy single = Enemies.GetAllActiveBasicEnemies().Single();
        // Difficulty 2 doubles the fighter's base speed of 2.5 to 5, and gives damage 2 and health
        // 20.
        Assert.Equal((AiType.Zigzag, 5f, 2, 20), (single.Ai, single.Speed, single.Damage, single.Health.GetHealth()));
        // Single spawns land within the screen width less one unit, around Hsh + 2 vertically give
        // or take 1.25.
        Assert.InRange(single.transform.position.x, -(Hsw * 2 - 1) / 2, (Hsw * 2 - 1) / 2);
        Assert.InRange(single.transform.position.y, Hsh + 2 - 1.25f, Hsh + 2 + 1.25f);
        single.gameObject.SetActive(false);

        Enemies.SpawnEnemy(EnemyType.TieFighter_Formation_V, AiType.Kamikaze);
        float step = Hsw / 4;
        // The V formation has its tip at (0, Hsh + 2), with each further pair one step of Hsw / 4
        // out and up. For example, (2, 2) is x = Hsw / 2, y = Hsh + 2 + Hsw / 2.
        Assert.Equal(new[] { (0f, 0f), (1f, 1f), (-1f, 1f), (2f, 2f), (-2f, 2f) }, Enemies.GetAllActiveBasicEnemies()
            .Select(e => (MathF.Round(e.transform.position.x / step, 3), MathF.Round((e.transform.position.y - Hsh - 2) / step, 3))));
        Enemies.DisableAllEnemies();

        Enemies.SpawnEnemy(EnemyType.StarDestroyer_Formation_V, AiType.Straight);
        Assert.Equal(3, Enemies.GetAllActiveBasicEnemies().Count);
        Enemies.DisableAllEnemies();
        Enemies.SpawnEnemy(EnemyType.StarDestroyer_Formation_O, AiType.Straight);
        Assert.Equal(3, Enemies.GetAllActiveBasicEnemies().Count);
        Enemies.DisableAllEnemies();

        Enemies.SpawnEnemy(EnemyType.TieIntercepter_Formation_O, AiType.Straight);
        // The O formation puts six interceptors on a circle whose lowest point is Hsh + 2.
        float radius = (Hsw * 2 - 4) / 2;
        Vector2 centre = new Vector2(0, Hsh + 2 + radius);
        Assert.Equal(6, Enemies.GetAllActiveBasicEnemies().Count);
        Assert.All(Enemies.GetAllActiveBasicEnemies(), e => Assert.Equal(radius, ((Vector2)e.transform.position - centre).magnitude, 3));
        Enemies.DisableAllEnemies();

        // A fourth argument of 1 reduces each formation to a single enemy, so these two calls give
        // 2.
        Enemies.SpawnEnemy(EnemyType.TieFighter_Formation_V, AiType.Straight, 1, 1);
        Enemies.SpawnEnemy(EnemyType.StarDestroyer_Formation_O, AiType.Straight, 1, 1);
        Assert.Equal(2, Enemies.GetAllActiveBasicEnemies().Count);
        Enemies.SpawnEnemy(EnemyType.StarDestroyer_Formation_O, AiType.Straight, 1, 13);
        Enemies.SpawnEnemy(EnemyType.StarDestroyer_Formation_O, AiType.Straight);
        Enemies.SpawnEnemy(EnemyType.StarDestroyer, AiType.Straight);
        Enemies.SpawnEnemy(EnemyType.DeathStar, AiType.Boss);
        Enemies.SpawnEnemy(EnemyType.DeathStar, AiType.Boss);
        Assert.Equal(17, Enemies.GetAllActiveBasicEnemies().Count);
    }

    [Fact]
    public void Waves_Wait3s_SpawnEachUnit_WaitForAnEmptyField_ThenLoopHarder() {
        // Each test wave spawns its units in order, 0.5 s apart. The empty third wave makes the
        // loop wait for a clear field.
        Wave Single(EnemyType type, int count) => new Wave {
            SpawnInOrder = true, MinDelay = 0.5f, MaxDelay = 0.5f,
            Squads = new[] { new WaveSquad { EnemyType = type, AiType = AiType.Straight, Count = count } }
        };
        Enemies.GetComponent<WaveManager>().Waves = new[] { Single(EnemyType.TieFighter, 2), Single(EnemyType.TieIntercepter, 1), new Wave { Squads = new WaveSquad[0] } };
        StartRound(false);
        Run("175");
        Assert.Empty(Enemies.GetAllActiveBasicEnemies());
        Run("5");
        // After 175 frames nothing has spawned; by 180 frames (3 s) the first fighter has, and the
        // second follows 0.5 s later.
        Assert.Single(Enemies.GetAllActiveBasicEnemies());
        Run("30");
        Assert.Equal(2, Enemies.GetAllActiveBasicEnemies().Count);

        Run("60");
        Enemies.GetAllActiveBasicEnemies().ForEach(e => e.Health.Damage(100));
        Run("175");
        Assert.Empty(Enemies.GetAllActiveBasicEnemies());
        Run("40");
        BasicEnemy interceptor = Enemies.GetAllActiveBasicEnemies().Single();
        // The interceptor's speed is 3.5 at the first pass's difficulty.
        Assert.Equal(3.5f, interceptor.Speed);

        interceptor.Health.Damage(100);
        Run("430");
        Assert.NotEmpty(Enemies.GetAllActiveBasicEnemies());
        // After the loop wraps, fighters come back 1.5% faster: 2.5 × 1.015.
        Assert.All(Enemies.GetAllActiveBasicEnemies(), fighter => Assert.Equal(2.5f * 1.015f, fighter.Speed, 4));
    }

    [Fact]
    public void ShieldAndHealthPips_FollowTheShipsShield_AndTheBasesLives() {
        StartRound();
        // Starting values: 3 shield pips for the ship and 5 life pips for the base.
        Assert.Equal((3, 5), (ActivePips(Hud.ShieldHolder), ActivePips(Hud.HealthHolder)));
        Ship.Health.Damage(2);
        Assert.Equal(1, ActivePips(Hud.ShieldHolder));
        // The shield sprite stays on while any shield is left, and goes off at zero.
        Assert.True(Ship.ShieldSprite.activeSelf);
        Ship.Health.Damage(1);
        Assert.Equal(0, ActivePips(Hud.ShieldHolder));
        Assert.False(Ship.ShieldSprite.activeSelf);
        Run("601");
        // After about 10 s (601 frames), one shield point has recharged.
        Assert.Equal(1, ActivePips(Hud.ShieldHolder));
        Assert.True(Ship.ShieldSprite.activeSelf);

        GameManager.PlayerBase.GetComponent<Health>().Damage(2);
        Assert.Equal(3, ActivePips(Hud.HealthHolder));
    }

    [Fact]
    public void Base_EnemiesReachingItCostTheirDamageToBase_UntilTheRoundEnds() {
        StartRound();
        PlayerBase playerBase = GameManager.PlayerBase;
        float top = playerBase.transform.position.y + 2;
        // The base rectangle reaches up to base y + 2 and out to ±1.25 × Hsw, with both edges
        // included.
        Assert.True(playerBase.IsInBaseRect(new Vector2(Hsw * 1.25f, top)));
        Assert.False(playerBase.IsInBaseRect(new Vector2(Hsw * 1.25f + 0.01f, top)));
        Assert.False(playerBase.IsInBaseRect(new Vector2(0, top + 0.01f)));

        BasicEnemy destroyer = Spawn(EnemyType.StarDestroyer, new Vector2(0, top - 0.1f));
        Run("1");
        Assert.False(destroyer.gameObject.activeSelf);
        // An enemy reaching the base is turned off and deals its damage: a star destroyer's 2
        // takes the base from 5 lives to 3.
        Assert.Equal(3, playerBase.GetComponent<Health>().GetHealth());
        Assert.Contains("An enemy has assaulted your base! (2 damage)", Output);

        Spawn(EnemyType.StarDestroyer, new Vector2(0, top - 0.1f));
        Spawn(EnemyType.TieFighter, new Vector2(1, top - 0.1f));
        Run("1");
        // A second star destroyer (2) plus a fighter (1) use up the last 3 lives, which ends the
        // round.
        Assert.Equal(GameManager.GameState.End, Game.GetState());
    }

    [Fact]
    public void Ramming_CostsShipAndEnemyOnePoint_Then0point2sPassBeforeTheNext() {
        StartRound();
        BasicEnemy enemy = Spawn(EnemyType.StarDestroyer, Ship.transform.position + new Vector3(0, 0.8f, 0));
        Run("1");
        // An enemy 0.8 units above the ship overlaps it. The ship goes from shield 3 to 2, and the
        // star destroyer from health 40 to 39.
        Assert.Equal((2, 39), (Ship.Health.GetShield(), enemy.Health.GetHealth()));
        Assert.Equal(1, Count("You got hit by an enemy ship!"));
        Run("11");
        // 12 frames is 0.2 s, still inside the gap after a ram; two more frames allow the next
        // one.
        Assert.Equal((2, 39), (Ship.Health.GetShield(), enemy.Health.GetHealth()));
        Run("2");
        Assert.Equal((1, 38), (Ship.Health.GetShield(), enemy.Health.GetHealth()));
    }

    /// <summary>Kills the enemies given, then the ship, and returns the End screen's score and high score.</summary>
    private (string, string) PlayRound(params EnemyType[] kills) {
        // Starts the round without `StartRound`, so the waves keep running; the kills happen at
        // once and the ship dies within the next frame.
        Run("1 Space", "1");
        foreach (EnemyType type in kills) {
            Spawn(type, new Vector2(0, 3)).Health.Damage(100);
        }
        // One frame lets the kills register before the ship dies.
        Run("1");
        Ship.Health.Damage(4);
        Run("click Button_Retry");
        // The texts are read after Retry and still hold the values from the End screen.
        return (Hud.ScoreText.text, Hud.HighScoreText.text);
    }

    [Fact]
    public void Score_EndScreenShowsScoreAndHighScore_KeptWhenHigherAndAcrossRestarts() {
        Assert.Equal(("100", "100"), PlayRound(EnemyType.TieFighter));
        // Only a new high score plays 'Impressive'. Tying at 100 or scoring a lower 50 plays
        // 'NoOneToStopUsNow' instead.
        Assert.Equal(1, Count("plays 'Impressive'"));
        Assert.Equal(("100", "100"), PlayRound(EnemyType.TieFighter));
        Assert.Equal(("50", "100"), PlayRound(EnemyType.TieIntercepter));
        Assert.Equal(2, Count("plays 'NoOneToStopUsNow'"));

        // A full engine reset and reload of scene 1 shows that the high score of 100 survives a
        // restart.
        Engine.Reset();
        Scenes.Register();
        Engine.LoadScene(1);
        Assert.Equal(("0", "100"), PlayRound());
        // A star destroyer (400) plus a fighter (100) gives 500, a new high score.
        Assert.Equal(("500", "500"), PlayRound(EnemyType.StarDestroyer, EnemyType.TieFighter));
        Assert.Equal(2, Count("plays 'Impressive'"));
    }

    private static Animator[] Explosions => UnityEngine.Object.FindObjectsOfType<Animator>();

    [Fact]
    public void Explosions_ShowPooledEffectsFor0point85s_AndChainsSpreadThem() {
        Run("1");
        Assert.Equal("[singleton] Effect Manager", EffectManager.Instance.name);
        EffectManager.Instance.SpawnExplosionEffect(new Vector2(1, 2), 3f);
        Animator blast = Explosions.Single();
        Assert.Equal((1f, 2f, 3f), (blast.transform.position.x, blast.transform.position.y, blast.transform.localScale.x));
        // Each explosion gets a random spin about z.
        Assert.InRange(blast.transform.rotation.eulerAngles.z, 0f, 360f);
        Run("50");
        Assert.Single(Explosions);
        Run("2");
        // The explosion is still shown after 51 frames and gone after 52, which matches 0.85 s.
        Assert.Empty(Explosions);

        for (int i = 0; i < 40; i++) {
            EffectManager.Instance.SpawnExplosionEffect(Vector2.zero);
        }
        // 40 requests show only 32 explosions, the size of the pool.
        Assert.Equal(32, Explosions.Length);
        // Waits for all of them to finish before the chain test, which counts from zero.
        Run("60");

        EffectManager.Instance.SpawnChainExplosion(new Vector2(0, 4), 1.5f, 5);
        // A chain starts with one explosion and spreads to 5 within half a second, all inside the
        // 1.5 radius.
        Assert.Single(Explosions);
        Run("30");
        Assert.Equal(5, Explosions.Length);
        Assert.All(Explosions, e => Assert.True(((Vector2)e.transform.position - new Vector2(0, 4)).magnitude <= 1.5f && e.transform.localScale.x == 3f));
    }

    [Fact]
    public void SoundEffects_PlayOnTheNextOfSixSources_WithOneClampedVolume() {
        AudioManager sounds = AudioManager.Instance;
        Assert.Equal("[singleton] Audio Manager", sounds.name);
        for (int i = 0; i < 7; i++) {
            sounds.PlayAudioClip(AudioManager.AudioClips.EnemyShot);
        }
        // Seven plays cycle through sources 0 to 5, so the seventh wraps to source 0, giving it
        // two plays and source 5 one.
        Assert.Equal(2, Count("AudioSource_0 plays 'EnemyShot'"));
        Assert.Equal(1, Count("AudioSource_5 plays 'EnemyShot'"));

        sounds.SetVolume(1.5f);
        // The volume is clamped to the 0 to 1 range, and the clamped value is applied to every
        // source.
        Assert.Equal(1f, sounds.GetVolume());
        sounds.SetVolume(-1f);
        Assert.All(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => Assert.Equal(0f, s.volume));
    }

    [Fact]
    public void SoundEffects_WarnForAClipThatIsNotSet() {
        AudioManager silent = new GameObject("Sounds").AddComponent<AudioManager>();
        // A newly added AudioManager replaces the scene's instance, and it has no clips set.
        Assert.Same(silent, AudioManager.Instance);
        silent.PlayAudioClip(AudioManager.AudioClips.GreatShotKid);
        Assert.Contains("Warning: [AudioManager] There's no audio clip matching this enum type: GreatShotKid", Output);
    }
}

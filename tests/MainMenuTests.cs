/*
 * Drives the main menu scene through typed host lines and checks the intro, the menu pages, the
 * Play and Quit buttons and the music manager against the log and scene objects. A bare number
 * runs that many frames at sixty a second, so 30 is half a second, and the base constructor loads
 * scene 0 afresh for each test.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1-4: the main menu scene and the music.</summary>
public class MainMenuTests : SceneTest {
    public MainMenuTests() : base(0) { }

    private static MainMenu Menu => Find<MainMenu>();

    /// <summary>
    /// Passes only when the menu is up, the intro is gone and exactly the given page among the
    /// three sub pages is active.
    /// </summary>
    private static void AssertPage(GameObject page) {
        Assert.True(Menu.MainMenuObject.activeSelf);
        Assert.False(Menu.IntroObject.activeSelf);
        foreach (GameObject p in new[] { Menu.SubMainObject, Menu.SubAboutObject, Menu.SubCreditsObject }) {
            Assert.Equal(p == page, p.activeSelf);
        }
    }

    [Fact]
    public void Intro_ShrinksTheTitleAndMovesTheScrollAlongItsTiltedUpAxis_UntilAClick() {
        Vector3 scroll = Menu.IntroScroll.position;
        Run("30");
        Assert.True(Menu.IntroObject.activeSelf);
        Assert.False(Menu.MainMenuObject.activeSelf);
        Assert.InRange(Menu.IntroTitle.localScale.x, 0.49f, 0.52f);
        Vector3 moved = Menu.IntroScroll.position - scroll;
        // Start pulls it back 10 units, then 0.5 s at one unit a second along (0, cos 60°, sin 60°)
        Assert.Equal(-9.5f * 0.5f, moved.y, 2);
        Assert.Equal(-9.5f * Mathf.Sin(60 * Mathf.Deg2Rad), moved.z, 2);

        // 32 more frames bring the total just past one second, by which the title must be hidden.
        Run("32");
        Assert.False(Menu.IntroTitle.gameObject.activeSelf);
        Run("1 Mouse0");
        AssertPage(Menu.SubMainObject);
    }

    [Fact]
    public void Intro_EndsWhenTheScrollPassesDepth300_OrAfter50Seconds() {
        Run("1");
        // Moving one unit a second along the tilted axis, depth grows about 0.866 a second, so 5
        // frames add about 0.07 and leave it under 300, while 15 more push it past.
        Menu.IntroScroll.position = new Vector3(0, 0, 299.9f);
        Run("5");
        Assert.True(Menu.IntroObject.activeSelf);
        Run("10");
        AssertPage(Menu.SubMainObject);

        Menu.SetMenuState(MainMenu.MenuState.Intro);
        Menu.IntroScroll.position = Vector3.zero;
        // 2980 frames is about 49.7 s, still inside the limit; 25 more take it past 50 s.
        Run("2980");
        Assert.True(Menu.IntroObject.activeSelf);
        Run("25");
        AssertPage(Menu.SubMainObject);
    }

    [Fact]
    public void MenuButtons_ShowOnlyTheirPage_AndReturnGoesBackToMain() {
        Run("click ReturnToMainMenuMain");
        AssertPage(Menu.SubMainObject);
        Run("click Button_About");
        AssertPage(Menu.SubAboutObject);
        Run("click Button_Credits");
        AssertPage(Menu.SubCreditsObject);
        Run("click ReturnToMainMenuMain");
        AssertPage(Menu.SubMainObject);
    }

    [Fact]
    public void PlayButton_LoadsTheGameScene() {
        Run("click Button_Play");
        // The scene switch waits for the next frame, so the name is unchanged straight after the
        // click.
        Assert.Equal("MainMenu", Engine.SceneName);
        Run("1", "look");
        Assert.Equal("MainGame", Engine.SceneName);
        Assert.Contains("== MainGame", Output);
        Assert.NotNull(Find<GameManager>());
    }

    [Fact]
    public void QuitButton_EndsTheProgram() {
        // Drops the constructor's scene and runs the whole program on scripted input; the trailing
        // look must print no scene header once quit is requested.
        Engine.Reset();
        Console.SetIn(new StringReader("30\nclick Button_Quit\nlook\n"));
        Host.Main();
        Assert.True(Engine.QuitRequested);
        Assert.DoesNotContain("== MainMenu", Output);
    }

    [Fact]
    public void Music_PlaysTrack0_ThenARandomTrack2sAfterItsLengthAndHalfASecond() {
        Assert.Contains("plays 'Opening theme'", Output);
        int plays = Count("Music Manager plays");
        Run("1349");    // 22.5 s less a frame: track 0 lasts 20 s
        Assert.Equal(plays + 1, Count("Music Manager plays")); // Start plays track 0 again
        // Three more frames cross 22.5 s, which is 20 s of track plus 2.5 s, and the next track
        // starts.
        Run("3");
        Assert.Equal(plays + 2, Count("Music Manager plays"));
    }

    [Fact]
    public void Music_KeepsPlayingAcrossTheGameScene_AndRestartsItsLoopInScene0() {
        Run("10");
        MusicManager music = MusicManager.Instance;
        Run("click Button_Play", "1");
        Assert.Equal("MainGame", Engine.SceneName);
        Assert.Same(music, MusicManager.Instance);
        Assert.True(music.GetComponent<AudioSource>().isPlaying);

        int openings = Count("plays 'Opening theme'");
        // Quitting from the game scene leads back to scene 0, where the surviving manager starts
        // the opening theme again.
        Run("click Button_Quit", "1");
        Assert.Equal("MainMenu", Engine.SceneName);
        Assert.Same(music, MusicManager.Instance);
        Assert.Equal(openings + 1, Count("plays 'Opening theme'"));
    }

    [Fact]
    public void Music_WithNoTracks_WarnsAndTurnsItselfOff() {
        int plays = Count("Music Manager plays");
        Engine.Reset();
        Scenes.Register();
        // A prefab with an empty track list is registered under the MusicManager name before scene
        // 0 loads, and the checks after the load expect the scene's manager to be this one.
        GameObject silent = Engine.Prefab("MusicManager");
        silent.AddComponent<AudioSource>();
        silent.AddComponent<MusicManager>().Tracks = new AudioClip[0];
        Engine.RegisterResource("MusicManager", silent);
        Engine.LoadScene(0);

        Assert.Contains("Warning: [MusicManager] No tracks", Output);
        Assert.False(MusicManager.Instance.gameObject.activeSelf);
        // A full second with no new plays shows the disabled manager stays silent.
        Run("60");
        Assert.Equal(plays, Count("Music Manager plays"));
    }
}

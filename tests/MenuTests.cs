/*
 * Checks the lobby's music, settings and menu visuals, plus the ghost on a long floor, all driven
 * through console commands. Calling Boot again resets the engine but keeps the PlayerPrefs file,
 * so any value that survives it was read back from that file.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Counts only sources that are playing a clip with that name; sources with no clip are
    /// skipped.
    /// </summary>
    static int Playing(string clip) => Object.FindObjectsOfType<AudioSource>().Count(source => source.clip != null && source.clip.name == clip && source.isPlaying);

    [Fact]
    public void TheLobbyIntroLeadsIntoItsLoopThenGameMusicAndSounds()
    {
        var music = GameObject.Find("MusicManager").GetComponent<MusicManager>();
        Assert.True(music.introSource.isPlaying);
        // The loop is scheduled one second of DSP time ahead, to three decimals, so it takes over
        // straight after the intro.
        Assert.Equal(1.0, music.loopSource.scheduledTime - AudioSettings.dspTime, 3);
        Do("wait 1.1");
        Assert.False(music.introSource.isPlaying);
        Assert.Contains("music: intro stopped, lobby playing (loop)", Do("status"));

        Play();
        Assert.Contains("music: intro stopped, game playing (loop)", Do("status"));
        MusicManager.Alert();
        MusicManager.MenuSFX(false);
        Assert.Equal(1, Playing("alertClip"));
        Assert.Equal(1, Playing("changeSlider"));
        // After 1.1 seconds the alert has stopped, so it plays once rather than looping.
        Do("wait 1.1");
        Assert.Equal(0, Playing("alertClip"));
    }

    [Fact]
    public void TheFpsSettingIsKeptForTheNextRun()
    {
        Do("wait 0.1");
        Assert.Contains("target frame rate 60", Do("fps 1"));
        Assert.Equal(1, Playing("buttonPress"));

        Boot();
        Do("wait 0.1");
        // Option 1 maps to 60 frames per second and option 2 to 30, and restoring the dropdown on
        // boot plays no button sound.
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(1, GameObject.Find("FPSDropdown").GetComponent<TMP_Dropdown>().value);
        Assert.Equal(0, Playing("buttonPress"));
        Assert.Contains("target frame rate 30", Do("fps 2"));
    }

    [Fact]
    public void ThePlayButtonWobblesWhenSelectedOrHovered()
    {
        var button = GameObject.Find("PlayButton").transform;
        Assert.Contains("selected PlayButton", Do("focus"));
        Do("wait 0.3");
        Assert.NotEqual(0f, button.rotation.eulerAngles.z);

        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        Do("wait 2");
        // With nothing selected, the button settles back to upright within 2 seconds.
        Assert.Equal(0f, button.rotation.eulerAngles.z, 1);
        Assert.DoesNotContain("rotation 0.00", Do("hover"));
    }

    [Fact]
    public void TheCameraKeeps16By9()
    {
        Do("play", "wait 0.1");
        // Worked example: a square 1000 by 1000 screen keeps full width, so height = 9/16 ≈ 0.563
        // and y = (1 - 0.5625) / 2 ≈ 0.219.
        Assert.EndsWith("camera rect x 0 y 0.219 width 1 height 0.563", Do("screen 1000 1000"));
        Assert.EndsWith("camera rect x 0.204 y 0 width 0.593 height 1", Do("screen 3000 1000"));
    }

    [Fact]
    public void TotalTimePlayedCarriesOverToTheNextRun()
    {
        Play();
        float total = TotalTimePlayedManager.totalTimePlayed;
        Assert.True(total > 20f);
        // Zeroing the static first proves that the value seen after Boot came from PlayerPrefs.
        TotalTimePlayedManager.totalTimePlayed = 0f;
        Boot();
        Assert.Equal(total, TotalTimePlayedManager.totalTimePlayed, 3);
    }

    [Fact]
    public void TheGhostHuntsCyrusOnALongFloor()
    {
        Play();
        var ghost = GameObject.Find("Ghostie").GetComponent<GhostDamage>();
        // Play has already waited 25 seconds, so the ghost stays off for at least 115 seconds and
        // turns on within 10 more.
        Do("wait 90");
        Assert.False(ghost.enabled);
        Do("wait 10");
        Assert.True(ghost.enabled);
        Do("wait 20");
        Assert.True(PlayerHealth.health < 100f);
    }
}

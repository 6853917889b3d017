/*
 * Drives the title scene (0) and checks what it draws, how starting moves to the next scene and
 * how one music source follows scene loads. Each test waits after Play.From before using Drawn,
 * Find, Click or Tap. The music tests keep MusicController.instance's AudioSource across loads and
 * compare its clip name and volume.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Title, start and music.</summary>
public class TitleTests
{
    [Fact]
    public void TitleShowsLogoAndStartButtonAndLoopsTheBallThroughTheEnemies()
    {
        Play.From(0);
        Play.Wait(1);
        Assert.Equal("image", Play.Drawn("logo").kind);
        Assert.Equal("button", Play.Drawn("btnStart").kind);

        Transform ball = Play.Find("MenuBall").transform;
        float nearest = float.MaxValue;
        // Keeps the closest distance between the menu ball and Enemy3 over 180 steps, so one near
        // pass is enough.
        for (int i = 0; i < 180; i++)
        {
            Engine.Step();
            nearest = Mathf.Min(nearest, Vector3.Distance(ball.position, Play.Find("Enemy3").transform.position));
        }
        Assert.True(nearest < 1, "ball came within " + nearest);
    }

    [Fact]
    public void StartButtonHidesTheEnemiesShowsLoadingAndRipplesToTheTutorial()
    {
        Play.From(0);
        Play.Wait(1);
        // A click away from the button leaves it drawn, while the click at 480, 490 removes it.
        Play.Click(100, 100);
        Assert.NotNull(Play.Drawn("btnStart"));

        Play.Click(480, 490);
        Assert.Null(Play.Drawn("btnStart"));
        Assert.Null(Play.Find("Enemy1"));
        Assert.True(Play.Find("Loading").renderer.enabled);
        Assert.True(Play.Find("Loading").audio.isPlaying);
        Play.Wait(3.2f);
        Assert.Equal(1, Application.loadedLevel);
    }

    [Fact]
    public void StartButtonOfInputStartsTooAndGoesToTheHubOnceLevelOneIsDone()
    {
        // With levelDone_1 set to 1, starting leads to scene 2 instead of scene 1.
        Play.From(0, () => PlayerPrefs.SetInt("levelDone_1", 1));
        Play.Wait(1);
        Play.Tap("Start");
        Assert.Null(Play.Find("Enemy1"));
        Play.Wait(3.2f);
        Assert.Equal(2, Application.loadedLevel);
    }

    [Fact]
    public void MusicFadesToEachScenesSongWithOneMusicObject()
    {
        Play.From(0);
        Play.Wait(1);
        AudioSource music = MusicController.instance.audioSource;
        Assert.Equal("menuMusic", music.clip.name);
        Assert.Equal(1, music.volume, 2);

        Application.LoadLevel(1);
        // Half a second after loading scene 1 the old song still plays at lowered volume, so it
        // fades out before switching.
        Play.Wait(0.5f);
        Assert.Equal("menuMusic", music.clip.name);
        Assert.True(music.volume < 1);
        Play.Wait(2);
        Assert.Equal("tutorial", music.clip.name);
        Assert.Equal(0.6f, music.volume, 2);
        Application.LoadLevel(3);
        Play.Wait(1);
        Application.LoadLevel(2);
        Play.Wait(3);
        Assert.Equal("menuMusic", music.clip.name);
        // Loading scenes repeatedly must leave exactly one active object with a MusicController.
        Assert.Equal(1, Engine.allObjects.Count(g => g.activeInHierarchy && g.GetComponent<MusicController>()));
    }

    [Fact]
    public void EachSceneChoosesItsSong()
    {
        // Indexed by scene number, and slot 0 stays null because the loop starts at scene 1.
        string[] songs = { null, "tutorial", "menuMusic", "game", "game", "tutorial", "tutorial", "game", "game" };
        for (int scene = 1; scene <= 8; scene++)
        {
            Play.From(scene);
            Play.Wait(1);
            Assert.Equal(songs[scene], MusicController.instance.audioSource.clip.name);
        }
    }

    [Fact]
    public void TheSameSongGoesOnWithoutAFadeAndANewOneFades()
    {
        Play.From(3);
        Play.Wait(3);
        AudioSource music = MusicController.instance.audioSource;
        AudioClip song = music.clip;
        Application.LoadLevel(4);
        // Scenes 3 and 4 share a song, so the volume must stay at 0.6 on every step.
        for (int i = 0; i < 60; i++)
        {
            Engine.Step();
            Assert.Equal(0.6f, music.volume, 2);
        }
        Assert.Same(song, music.clip);
        Assert.True(music.isPlaying);

        Application.LoadLevel(1);
        Play.Wait(0.5f);
        Assert.True(music.volume < 0.6f);
    }
}

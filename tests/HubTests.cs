/*
 * Plays the hub scene 2 through the level selector, the upgrade shop and Play, and a level's HUD
 * and pause menu. It clicks at screen positions and checks the drawn text and textures, the loaded
 * scene and the saved values. ToSelector seeds PlayerPrefs before the hub loads and then waits
 * until the selector shows. GetSaved reads values back from the PlayerPrefs file, so the tests see
 * what was written to disk.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Hub and level selector, upgrade shop, HUD and pause menu.</summary>
public class HubTests
{
    private static void ToSelector(System.Action before)
    {
        // before runs after the reset and scene registration but before scene 2 loads, so the
        // progress it writes is in place when the hub reads it.
        Play.From(2, before);
        Play.Wait(16);
    }

    /// <summary>The level buttons the selector draws, in order.</summary>
    private static string[] LevelButtons()
    {
        // Buttons with empty text are left out, so only the labelled level buttons count.
        return GUI.screen.Where(d => d.kind == "button" && d.text != "").Select(d => d.text).ToArray();
    }

    [Fact]
    public void HubOpensTheSelectorWhereAClickSelectsAndPlayLoadsTheLevel()
    {
        ToSelector(() => { PlayerPrefs.SetInt("levelDone_3", 1); PlayerPrefs.SetInt("levelDone_4", 1); });
        Assert.NotNull(Play.Find("infobot").animation.clip);
        Assert.Equal(new Rect(7, 13, 938, 520).ToString(), Play.Drawn("window").rect.ToString());
        // With levels 3 and 4 done, the list ends at Level 5, one past the highest level done.
        // Tutorial is highlighted before any click.
        Assert.Equal(new[] { "Tutorial", "BEL Core", "Level 3", "Level 4", "Level 5" }, LevelButtons());
        Assert.Equal("bigButtonGreen", GUI.screen.First(d => d.text == "Tutorial").texture);

        // The click at (560, 140) selects Level 3 and moves the highlight to it. The click at
        // (790, 468) is Play, and after 2.5 s scene 3 is loaded.
        Play.Click(560, 140);
        Assert.Equal("bigButtonGreen", GUI.screen.First(d => d.text == "Level 3").texture);
        Assert.Equal("bigButton", GUI.screen.First(d => d.text == "Tutorial").texture);
        Play.Click(790, 468);
        Play.Wait(2.5f);
        Assert.Equal(3, Application.loadedLevel);
    }

    [Fact]
    public void SelectorListsLevelsUpToOnePastTheHighestDoneAndPlayWithNoClickLoadsOne()
    {
        ToSelector(() => PlayerPrefs.SetInt("levelDone_6", 1));
        // With only level 6 done, the list shows Level 3, 6 and 7 and leaves out 4 and 5. Play
        // with nothing clicked loads scene 1.
        Assert.Equal(new[] { "Tutorial", "BEL Core", "Level 3", "Level 6", "Level 7" }, LevelButtons());
        Play.Click(790, 468);
        Play.Wait(2.5f);
        Assert.Equal(1, Application.loadedLevel);
    }

    [Fact]
    public void ShopSellsPlayerLevelsForRisingCostsAndSavesThem()
    {
        ToSelector(() => PlayerPrefs.SetInt("totalCoinsCollected", 35));
        Play.Click(150, 465);
        Assert.True(Play.Shows("Robot pieces: 35") && Play.Shows("Current Level: 1") && Play.Shows("Costs:10"));
        Assert.False(Play.Shows("Tutorial"));

        // 35 coins buy level 2 for 10 (25 left, next cost 20) and level 3 for 20 (5 left, next
        // cost 30). The third click cannot afford 30, so nothing changes.
        Play.Click(370, 427);
        Assert.True(Play.Shows("Robot pieces: 25") && Play.Shows("Current Level: 2") && Play.Shows("Costs: 20"));
        Play.Click(370, 427);
        Play.Click(370, 427);
        Assert.True(Play.Shows("Robot pieces: 5") && Play.Shows("Current Level: 3") && Play.Shows("Costs: 30"));
        Assert.Equal(3, GetSaved("currentPlayerLevel"));
        Assert.Equal(5, GetSaved("totalCoinsCollected"));
        Assert.Equal(30, GetSaved("nextPlayerLevelCosts"));

        // The same spot as Play returns from the shop to the selector, and reopening the shop
        // still shows 5 coins.
        Play.Click(790, 468);
        Assert.True(Play.Shows("Tutorial"));
        Assert.False(Play.Shows("Robot pieces: 5"));
        Play.Click(150, 465);
        Assert.True(Play.Shows("Robot pieces: 5"));
    }

    /// <summary>A value as the saved file holds it.</summary>
    private static int GetSaved(string key)
    {
        // Takes the first line that starts with the key and "=" and parses the rest of it. First
        // throws if the key is absent.
        string line = System.IO.File.ReadAllLines(PlayerPrefs.file).First(l => l.StartsWith(key + "="));
        return int.Parse(line.Substring(key.Length + 1));
    }

    [Fact]
    public void LifeBarShowsWhenHurtAndCoinCounterFromTheFirstCoin()
    {
        Play.ToControl(7);
        Assert.Null(Play.Drawn("lifeBar"));
        Assert.False(Play.Shows("0/3"));
        Play.Player.GetComponent<Health>().GetDamage(4);
        Play.Wait(0.1f);
        // After 4 damage the bar is 0.6 of its width of 268. Pausing with Start hides it, and
        // resuming shows it again.
        Assert.Equal(268 * 0.6f, Play.Drawn("lifeBar").rect.width, 1);
        Play.Tap("Start");
        Assert.Null(Play.Drawn("lifeBar"));
        Play.Tap("Start");
        Assert.Equal(268 * 0.6f, Play.Drawn("lifeBar").rect.width, 1);

        Input.SetAxis("Horizontal", 1);
        Play.Wait(0.95f);
        // The coin counter accepts either 1/3 or 2/3 at 0.95 s, and shows all three coins by 1.45
        // s.
        Assert.True(Play.Shows("1/3") || Play.Shows("2/3"));
        Play.Wait(0.5f);
        Input.SetAxis("Horizontal", 0);
        Assert.True(Play.Shows("3/3"));
    }

    [Fact]
    public void PauseStopsTimeAndTweensAndItsButtonsResumeToggleMusicAndExit()
    {
        Play.ToControl(1);
        Transform hazard = Play.Find("Hazard").transform;
        Input.ReleaseKey(KeyCode.Escape);
        Play.Wait(0.1f);
        Assert.True(Play.Shows("Pause") && Play.Shows("Resume") && Play.Shows("Music On"));
        // Time.time and the hazard's x stay unchanged across a 1 s wait, which shows that the
        // pause stops both the clock and the hazard's tween.
        float time = Time.time, x = hazard.position.x;
        Play.Wait(1);
        Assert.Equal(time, Time.time);
        Assert.Equal(x, hazard.position.x);
        Assert.False(PlayerMove.instance.canControl);

        // The click at (600, 379) turns the music off and relabels the button. The click at (300,
        // 379) resumes, and the life bar stays hidden because the player is unhurt.
        Play.Click(600, 379);
        Assert.False(MusicController.instance.audioSource.isPlaying);
        Assert.True(Play.Shows("Music Off"));
        Play.Click(300, 379);
        Assert.False(Play.Shows("Pause"));
        Assert.Null(Play.Drawn("lifeBar"));
        Play.Wait(0.5f);
        Assert.NotEqual(x, hazard.position.x);
        Assert.True(PlayerMove.instance.canControl);

        Play.Tap("Start");
        Play.Click(498, 190);
        Play.Wait(2.5f);
        Assert.Equal(2, Application.loadedLevel);
    }

    [Fact]
    public void PauseTogglesFromEveryControlOnlyAfterTheLevelHasStarted()
    {
        Play.From(1);
        Play.Wait(5);
        Input.ReleaseKey(KeyCode.Escape);
        Play.Wait(0.1f);
        // Escape pressed during the story, before the level has started, does not pause.
        Assert.False(IveLevel.instance.paused);

        Play.ToControl(7);
        Play.Tap("Start");
        Assert.True(IveLevel.instance.paused);
        // The MOGA menu button toggles the pause on a press and release, and the VirtualJoysticks
        // message toggles it again.
        Moga_Input.Press(Moga_Input.MOGAKeyCode.BUTTON_MENU, true);
        Engine.Step();
        Moga_Input.Press(Moga_Input.MOGAKeyCode.BUTTON_MENU, false);
        Engine.Step();
        Assert.False(IveLevel.instance.paused);
        Play.Find("VirtualJoysticks").SendMessage("OnButtonPausePressed");
        Engine.Step();
        Assert.True(IveLevel.instance.paused);

        // With no PlayerMove instance, two Start taps still end with paused true and no
        // exceptions. The click at (498, 267) then loads scene 0.
        PlayerMove.instance = null;
        Play.Tap("Start");
        Play.Tap("Start");
        Assert.True(IveLevel.instance.paused);
        Assert.Equal(0, Engine.exceptions);
        Play.Click(498, 267);
        Play.Wait(2.5f);
        Assert.Equal(0, Application.loadedLevel);
    }
}

/*
 * Follows a level from its walk-in to the next scene: doors opening, the walk along LevelInPath,
 * story panels, the level start, hazards, the exit walk-out, the rocket ending, sliding doors and
 * the button ramp. Time passes through Play.Wait or single Engine.Step calls. The checks read
 * positions, drawn GUI and the canControl and levelstarted flags. LastWaypoint is the final child
 * of LevelInPath, where the walk-in is expected to leave the player.
 */
using UnityEngine;
using Xunit;

/// <summary>Walk-in, story, level start, level end, rocket, doors and button ramp.</summary>
public class LevelFlowTests
{
    private static Vector3 LastWaypoint()
    {
        Transform path = Play.Find("LevelInPath").transform;
        return path.GetChild(path.childCount - 1).position;
    }

    [Fact]
    public void PlayerWalksInThroughEachKindOfDoorAlongLevelInPath()
    {
        // Scene, the door that opens, and when the walk-in is over.
        var doors = new[] { (1, (string)null, 4.5f), (2, "doorin", 8f), (3, "doorin1", 4.5f), (4, "RightDoor1", 5.5f) };
        // Scene 1 has no door to check. In every scene the player still lacks control at 1.2 s.
        foreach (var (scene, door, seconds) in doors)
        {
            Play.From(scene);
            Vector3 closed = door == null ? Vector3.zero : Play.Find(door).transform.localPosition;
            Play.Wait(1.2f);
            if (door != null) Assert.NotEqual(closed, Play.Find(door).transform.localPosition);
            Assert.False(PlayerMove.instance.canControl);
            // Waiting the remainder brings the total time to the tuple's seconds.
            Play.Wait(seconds - 1.2f);
            Assert.Equal(LastWaypoint(), Play.Player.transform.position);
        }
    }

    [Fact]
    public void StoryShowsOnePartAtATimeThenTheLevelStarts()
    {
        Play.From(1);
        // At 4.5 s the first story part is shown with its background and face textures, and
        // control is still off.
        Play.Wait(4.5f);
        Assert.True(Play.Shows("Welcome to the BEL lab. I am your guide robot."));
        Assert.NotNull(Play.Drawn("messagebg"));
        Assert.NotNull(Play.Drawn("tvbot"));
        Assert.False(PlayerMove.instance.canControl);

        Play.Tap("Jump");
        Play.Wait(0.1f);
        // Only the start of the second part is checked. A click at (10, 10) advances the story as
        // Jump does, and the last Jump closes the story and starts the level.
        Assert.StartsWith("Move with the stick", GUI.screen.Find(d => d.kind == "label").text);
        Play.Click(10, 10);
        Assert.True(Play.Shows("Collect the coins and reach the exit door."));
        Play.Tap("Jump");
        Play.Wait(0.1f);
        Assert.Null(Play.Drawn("messagebg"));
        Assert.True(PlayerMove.instance.canControl);
        Assert.True(IveLevel.instance.levelstarted);
    }

    [Fact]
    public void LevelWithoutAStoryStartsRightAfterTheWalkIn()
    {
        // Scene 7 has no story, so control arrives by 4.2 s with no message box.
        Play.From(7);
        Play.Wait(4.2f);
        Assert.True(PlayerMove.instance.canControl);
        Assert.Null(Play.Drawn("messagebg"));
    }

    [Fact]
    public void LevelWhoseInPathHasNoWaypointsNeverStarts()
    {
        Play.From(7);
        // DestroyImmediate lowers childCount at once, so the loop below can end. Destroy is
        // deferred to the end of the frame and would leave the count unchanged inside the loop.
        Transform path = Play.Find("LevelInPath").transform;
        while (path.childCount > 0) Object.DestroyImmediate(path.GetChild(0).gameObject);
        Play.Wait(6);
        Assert.False(PlayerMove.instance.canControl);
        Assert.False(IveLevel.instance.levelstarted);
    }

    [Fact]
    public void HazardsSweepAndSwitchTheirLaserOnlyNearThePlayer()
    {
        Play.ToControl(1);
        Transform hazard = Play.Find("Hazard").transform;
        WSP_LaserBeam laser = Play.Find("Beam").GetComponent<WSP_LaserBeam>();
        Assert.False(Play.Shows("Pause"));
        Play.Teleport(100, 0.5f, 0);
        // With the player far away at x = 100, the hazard sweeps between x 15 and 30 over 400
        // steps and the laser stays off the whole time.
        float low = 100, high = 0;
        for (int i = 0; i < 400; i++)
        {
            Engine.Step();
            low = Mathf.Min(low, hazard.position.x);
            high = Mathf.Max(high, hazard.position.x);
            Assert.False(laser.isOn);
        }
        Assert.Equal(15, low, 1);
        Assert.Equal(30, high, 1);

        Play.Teleport(22, 0.5f, 6);
        // A fixed seed makes the random laser switching repeat the same way each run. Near the
        // hazard, the laser turns both on and off within 1200 steps.
        Random.seed = 7;
        bool seenOn = false, seenOff = false;
        for (int i = 0; i < 1200; i++)
        {
            Engine.Step();
            seenOn |= laser.isOn;
            seenOff |= !laser.isOn;
        }
        Assert.True(seenOn && seenOff);
        Assert.Equal(0, Engine.exceptions);
    }

    [Fact]
    public void WalkingIntoTheExitSavesTheStatsWalksOutAndFadesToTheNextScene()
    {
        Play.ToControl(1);
        Input.SetAxis("Horizontal", 1);
        Play.Wait(1.5f);
        // At x = 37 the player enters the exit, which turns off its collider and control. After 2
        // s the player is past x 40 and the door has moved. 3.5 s later scene 2 loads, with level
        // 1 and its 3 coins saved.
        Play.Teleport(37, 0.5f, 0);
        Play.Wait(0.5f);
        Input.SetAxis("Horizontal", 0);
        Assert.False(Play.Find("LevelExit").GetComponent<Collider>().enabled);
        Assert.False(PlayerMove.instance.canControl);
        Play.Wait(2);
        Assert.True(Play.Player.transform.position.x > 40);
        Assert.True(Play.Find("doorout").transform.position.z < 0);
        Play.Wait(3.5f);
        Assert.Equal(2, Application.loadedLevel);
        Assert.Equal(1, PlayerPrefs.GetInt("levelDone_1"));
        Assert.Equal(3, PlayerPrefs.GetInt("totalCoinsCollected"));
    }

    [Fact]
    public void LevelsGoOnToTheNextSceneAndAfterEightBackToTheHub()
    {
        foreach (var (scene, next) in new[] { (7, 8), (8, 2) })
        {
            Play.ToControl(scene);
            // Calling OnTriggerLevelEnd directly skips the walk to the exit. Scene 7 leads to
            // scene 8, and scene 8 leads back to the hub.
            PlayerMove.instance.OnTriggerLevelEnd();
            Play.Wait(6);
            Assert.Equal(next, Application.loadedLevel);
        }
    }

    [Fact]
    public void RocketTakesThePlayerShakesRisesAndEndsTheLevel()
    {
        Play.ToControl(4);
        GameObject player = Play.Player;
        Play.Teleport(438, 0.5f, 0);
        Input.SetAxis("Horizontal", 1);
        Play.Wait(0.5f);
        Input.SetAxis("Horizontal", 0);
        Play.Wait(2);
        // Counted from the teleport, the player is placed at (455.3, 8.35, 0) with the fire on at
        // 2.5 s and hidden at 8.7 s. The rocket is near y 25.73 at 14.9 s, and scene 5 loads by
        // 19.9 s.
        Assert.Equal(new Vector3(455.3f, 8.35f, 0), Play.Player.transform.position);
        Assert.True(Play.Find("RocketFire").activeSelf);
        Play.Wait(6.2f);
        Assert.False(player.activeSelf);
        Play.Wait(6.2f);
        Assert.Equal(25.73f, Play.Find("Rocket").transform.position.y, 1);
        Play.Wait(5);
        Assert.Equal(5, Application.loadedLevel);
    }

    [Fact]
    public void DoorsSlideApartCloseSixSecondsLaterAndAreNotPushedFurther()
    {
        Play.ToControl(3);
        Transform left = Play.Find("Door_1_L").transform, right = Play.Find("Door_1_R").transform;
        Play.Teleport(8.6f, 0.5f, 0);
        Play.Wait(1);
        // Standing at x = 8.6 moves each door by 1, from 11.5 and 12.5 to 10.5 and 13.5.
        Assert.Equal(10.5f, left.position.x, 2);
        Assert.Equal(13.5f, right.position.x, 2);

        Play.Teleport(5, 0.5f, 0);
        Play.Wait(0.5f);
        Play.Teleport(8.6f, 0.5f, 0);
        Play.Wait(0.5f);
        Play.Teleport(5, 0.5f, 0);
        Play.Wait(1);
        // Leaving and returning while the doors are open pushes them no further. They are still
        // open 3 s after the first entry and closed by 8 s.
        Assert.Equal(10.5f, left.position.x, 2);
        Assert.Equal(13.5f, right.position.x, 2);
        Play.Wait(5);
        Assert.Equal(11.5f, left.position.x, 2);
        Assert.Equal(12.5f, right.position.x, 2);
    }

    [Fact]
    public void ButtonRaisesItsRampAndBackThenCanBePressedAgain()
    {
        Play.ToControl(1);
        Transform button = Play.Find("Abutton").transform, ramp = Play.Find("Aramp").transform;
        Play.Teleport(28, 0.6f, -6);
        Play.Wait(1.5f);
        Play.Teleport(24, 0.5f, -6);
        // After the press, the button is a child of the ramp, 0.75 above it, with its trigger off.
        // The ramp peaks at local y 2 and returns to -1, and then the button sits at y 0.25 with
        // its trigger on again.
        Assert.Same(ramp, button.parent);
        Assert.Equal(0.75f, button.position.y - ramp.position.y, 2);
        Assert.False(button.GetComponent<TriggerParent>().enabled);
        float top = -1;
        for (int i = 0; i < 200; i++)
        {
            Engine.Step();
            top = Mathf.Max(top, ramp.localPosition.y);
        }
        Assert.Equal(2, top, 2);
        Play.Wait(1);
        Assert.Equal(-1, ramp.localPosition.y, 2);
        Assert.Equal(0.25f, button.position.y, 2);
        Assert.True(button.GetComponent<TriggerParent>().enabled);

        Play.Teleport(28, 0.6f, -6);
        Play.Wait(2.5f);
        // Standing on the button again starts the ramp rising once more.
        Assert.True(ramp.localPosition.y > -1);
    }
}

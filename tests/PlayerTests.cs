/*
 * Plays the player character through keyboard axes, on-screen joystick messages and MOGA pad
 * input, covering walking, chained, double and buffered jumps, bouncing on an enemy, shooting, the
 * shield, and grabbing and throwing the portal sphere. Body looks up the current player's
 * rigidbody on each use. FallTo steps until the player is falling below a height, with a limit of
 * 300 steps.
 */
using UnityEngine;
using Xunit;

/// <summary>Movement, jumps, enemy bounce, controls, throwing and the portal.</summary>
public class PlayerTests
{
    private static Rigidbody Body { get { return Play.Player.rigidbody; } }

    /// <summary>Runs frames until the player's fall brings it below the height.</summary>
    private static void FallTo(float y)
    {
        // Stops at the first step where the player moves down and is below y, or after 300 steps.
        // Requiring downward velocity keeps the low first frames of a jump from ending the wait.
        for (int i = 0; i < 300 && !(Body.velocity.y < 0 && Play.Player.transform.position.y < y); i++) Engine.Step();
    }

    [Fact]
    public void PlayerWalksRelativeToTheCameraFacesItsWayAndStopsWhenReleased()
    {
        Play.ToControl(7);
        Transform player = Play.Player.transform;
        Input.SetAxis("Horizontal", 1);
        float fastest = 0;
        for (int i = 0; i < 30; i++) { Engine.Step(); fastest = Mathf.Max(fastest, Body.velocity.magnitude); }
        Input.SetAxis("Horizontal", 0);
        // 30 steps of right input take the player past x 14 with z near 0, turned to yaw 90, at no
        // more than speed 9 plus 0.01 for float error. 0.5 s after release the player is almost
        // still.
        Assert.True(player.position.x > 14 && Mathf.Abs(player.position.z) < 0.01f);
        Assert.Equal(90, player.eulerAngles.y, 0);
        Assert.True(fastest <= 9.01f);
        Play.Wait(0.5f);
        Assert.True(Body.velocity.magnitude < 0.5f);

        GameObject joysticks = Play.Find("VirtualJoysticks");
        // With the camera turned to yaw 90, the same right input moves the player along -z by more
        // than 2 while x barely changes, so movement follows the camera.
        joysticks.SendMessage("OnCameraMove", new Vector2(1, 0));
        Play.Wait(1);
        joysticks.SendMessage("OnCameraStops");
        Assert.Equal(90, Camera.main.transform.eulerAngles.y, 0);
        Vector3 start = player.position;
        Input.SetAxis("Horizontal", 1);
        Play.Wait(0.5f);
        Input.SetAxis("Horizontal", 0);
        Assert.True(player.position.z < start.z - 2 && Mathf.Abs(player.position.x - start.x) < 0.2f);
    }

    [Fact]
    public void SideScrollerMovesAlongXOnlyAndPlatformsCarryThePlayer()
    {
        Play.ToControl(6);
        Input.SetAxis("Vertical", 1);
        Play.Wait(0.5f);
        Input.SetAxis("Vertical", 0);
        // In scene 6, vertical input leaves the player exactly at (9, 0.5, 0).
        Assert.Equal(new Vector3(9, 0.5f, 0), Play.Player.transform.position);

        Play.ToControl(3);
        Transform platform = Play.Find("Platform").transform;
        // After 1 s on the platform, the player's x matches the platform's x to whole units.
        Play.Teleport(platform.position.x, 1.5f, -6);
        Play.Wait(1);
        Assert.Equal(platform.position.x, Play.Player.transform.position.x, 0);
    }

    [Fact]
    public void JumpRisesLandsWithSoundAndAnEffectThatGoesThreeSecondsLater()
    {
        Play.ToControl(7);
        Play.Tap("Jump");
        Play.Wait(0.5f);
        // 0.5 s after the tap the player is above 5 with the jump clip. By 2.8 s the player is
        // grounded at 0.5 with the land clip, and GroundedFX, at y 0.15, is off by 5.9 s.
        Assert.True(Play.Player.transform.position.y > 5);
        Assert.Equal("jump", Play.Player.audio.clip.name);
        Play.Wait(2.3f);
        Assert.Equal(0.5f, Play.Player.transform.position.y, 2);
        Assert.Equal(1, Play.Player.GetComponent<Animator>().values["Grounded"]);
        Assert.Equal("land", Play.Player.audio.clip.name);
        GameObject effect = Play.Find("GroundedFX");
        Assert.Equal(new Vector3(9, 0.15f, 0), effect.transform.position);
        Play.Wait(3.1f);
        Assert.False(effect.activeSelf);
    }

    [Fact]
    public void JumpsRightAfterLandingChainToTheSecondAndThirdForce()
    {
        Play.ToControl(7);
        float[] forces = new float[3];
        for (int jump = 0; jump < 3; jump++)
        {
            Play.Tap("Jump");
            // Velocity is read after Tap's two frames, and adding 0.4 before rounding maps 12.2 to
            // 13. FallTo(0.52) stops just before landing, so the next tap comes right at landing.
            forces[jump] = Body.velocity.y;
            FallTo(0.52f);
        }
        Assert.Equal(new[] { 13.0, 15, 17 }, System.Array.ConvertAll(forces, f => System.Math.Round(f + 0.4)));
    }

    [Fact]
    public void OneDoubleJumpInTheAirAndAPressBeforeLandingJumpsOnLanding()
    {
        Play.ToControl(7);
        Play.Tap("Jump");
        Play.Wait(1);
        float falling = Body.velocity.y;
        Play.Tap("Jump");
        // After 1 s the vertical speed is under 5. The second press lifts it above 12, and a third
        // press in the air gives no further lift.
        Assert.True(Body.velocity.y > 12 && falling < 5);
        Play.Wait(0.2f);
        float after = Body.velocity.y;
        Play.Tap("Jump");
        Assert.True(Body.velocity.y < after);

        // A press while falling below y 2 does not jump at once. 0.1 s after reaching 0.52,
        // though, the player is rising faster than 10, so the press carried over to the landing.
        FallTo(2);
        Play.Tap("Jump");
        Assert.True(Body.velocity.y < 0);
        FallTo(0.52f);
        Play.Wait(0.1f);
        Assert.True(Body.velocity.y > 10);
    }

    [Fact]
    public void FallingOntoAnEnemyHurtsItAndBouncesHigherInARow()
    {
        Play.ToControl(1);
        Health robot = Play.Find("Robot").GetComponent<Health>();
        float[] bounces = new float[2];
        Play.Teleport(22, 4, 0);
        for (int i = 0; i < 2; i++)
        {
            int before = robot.currentHealth;
            // Each pass steps until the robot loses health, up to 300 steps, and then records the
            // bounce. The robot ends at 1 health, and each bounce is higher than the one before.
            for (int f = 0; f < 300 && robot.currentHealth == before; f++) Engine.Step();
            bounces[i] = Body.velocity.y;
        }
        Assert.Equal(1, robot.currentHealth);
        Assert.True(bounces[0] > 13 && bounces[1] > bounces[0], bounces[0] + " then " + bounces[1]);
    }

    [Fact]
    public void OnScreenAndPadControlsDriveThePlayer()
    {
        Play.ToControl(7);
        GameObject joysticks = Play.Find("VirtualJoysticks");
        Throwing throwing = Play.Player.GetComponent<Throwing>();
        joysticks.SendMessage("OnMove_PlayerJoystick", new Vector2(0, 1));
        Play.Wait(0.5f);
        joysticks.SendMessage("OnStopMove_PlayerJoystick");
        // Joystick messages move the player along +z and make it jump. Pressing and releasing
        // Shoot, Shield and Grab leaves all three request flags false and a Missile in the scene.
        Assert.True(Play.Player.transform.position.z > 1);
        joysticks.SendMessage("OnJumpButtonDown");
        Engine.Step();
        joysticks.SendMessage("OnJumpButtonUp");
        Assert.True(Body.velocity.y > 10);
        foreach (string action in new[] { "Shoot", "Shield", "Grab" })
        {
            joysticks.SendMessage("On" + action + "ButtonDown");
            Engine.Step();
            joysticks.SendMessage("On" + action + "ButtonUp");
        }
        Assert.False(throwing.PlayerWantsToShoot || throwing.PlayerWantToUseShield || throwing.PlayerWantToGrab);
        Assert.NotNull(Play.Find("Missile"));

        Play.ToControl(7);
        // A fresh scene checks the pad: AXIS_X moves the player along +x, BUTTON_Y turns the
        // shield on and BUTTON_A jumps.
        Moga_Input.SetAxis(Moga_Input.MOGAAxis.AXIS_X, 1);
        Play.Wait(0.5f);
        Moga_Input.SetAxis(Moga_Input.MOGAAxis.AXIS_X, 0);
        Assert.True(Play.Player.transform.position.x > 10);
        Moga_Input.Press(Moga_Input.MOGAKeyCode.BUTTON_Y, true);
        Engine.Step();
        Assert.True(Play.Player.GetComponent<Throwing>().isTheShieldOn);
        Moga_Input.Press(Moga_Input.MOGAKeyCode.BUTTON_Y, false);
        Moga_Input.Press(Moga_Input.MOGAKeyCode.BUTTON_A, true);
        Engine.Step();
        Moga_Input.Press(Moga_Input.MOGAKeyCode.BUTTON_A, false);
        Assert.True(Body.velocity.y > 10);
    }

    [Fact]
    public void ShootingHurtsTheEnemyAheadAndTheShieldHoldsThePlayerSafe()
    {
        Play.ToControl(1);
        Health robot = Play.Find("Robot").GetComponent<Health>();
        Input.SetButton("Shoot", true);
        Play.Wait(1.6f);
        Input.SetButton("Shoot", false);
        Assert.True(robot.currentHealth < 3);

        Health health = Play.Player.GetComponent<Health>();
        float x = Play.Player.transform.position.x;
        Input.SetButton("Shield", true);
        Input.SetAxis("Horizontal", 1);
        Play.Wait(0.5f);
        // An attack of 5 while the shield is on leaves health at 10. With right input held, the
        // player moves less than 0.2 along x.
        new GameObject("Attacker").AddComponent<DealDamage>().Attack(Play.Player, 5, 2, 5);
        Play.Wait(0.5f);
        Assert.True(Play.Player.GetComponent<Throwing>().isTheShieldOn);
        Assert.Equal(10, health.currentHealth);
        Assert.True(Mathf.Abs(Play.Player.transform.position.x - x) < 0.2f);
        Input.SetButton("Shield", false);
        Input.SetAxis("Horizontal", 0);
    }

    [Fact]
    public void GrabCarriesTheSphereIntoThePortalWhereLettingGoEndsTheLevel()
    {
        Play.ToControl(3);
        Throwing throwing = Play.Player.GetComponent<Throwing>();
        Transform sphere = Play.Find("PortalSphere").transform;
        Play.Teleport(28, 0.5f, 0);
        Play.Tap("Grab");
        // At x = 28 the sphere is out of reach, while at 31.5 the grab takes it.
        Assert.False(throwing.isPickingPortalSphere());

        Play.Teleport(31.5f, 0.5f, 0);
        Play.Tap("Grab");
        Assert.True(throwing.isPickingPortalSphere());
        Play.Teleport(36, 0.5f, 0);
        // Carried to x = 36, the sphere is held near (36, 2.1, 0) and the level goes on. After
        // release the sphere rests at (36, 2, 0) within 3.5 s, and scene 4 loads.
        Play.Wait(2);
        Assert.Equal(3, Application.loadedLevel);
        Assert.True(Vector3.Distance(new Vector3(36, 2.1f, 0), sphere.position) < 0.2f);

        Play.Tap("Grab");
        Assert.False(throwing.isPickingPortalSphere());
        Play.Wait(3.5f);
        Assert.Equal(new Vector3(36, 2, 0), sphere.position);
        Play.Wait(6);
        Assert.Equal(4, Application.loadedLevel);
    }

    [Fact]
    public void ThrownSphereFliesForward()
    {
        Play.ToControl(3);
        Play.Teleport(31.5f, 0.5f, 0);
        Play.Tap("Grab");
        Play.Teleport(20, 0.5f, 0);
        Play.Tap("Grab");
        // A second Grab while holding throws the sphere, and its speed along the player's facing
        // is over 7.
        Assert.True(Vector3.Dot(Play.Find("PortalSphere").rigidbody.velocity, Play.Player.transform.forward) > 7);
    }
}
